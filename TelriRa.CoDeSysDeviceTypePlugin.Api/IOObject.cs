/*
 * Models an I/O node that owns an ordered, observable collection of expansion slots and keeps that
 * collection consistent with the node's device. Dropped slots are checked against the device's
 * product family, its expansion limit, and input/output bit budgets; a rejected slot raises an
 * error issue and is not added. After EnableSlotCollectionChanges has been called, changes to the
 * collection, or to any property of a slot other than Ordinal, go through one handler. That
 * handler clears the node's issues, re-runs the order and power checks, renames the slots, updates
 * their power and parent, and notifies listeners. Change tracking starts only when the constructor
 * is given true or when AttachToPortalObjects runs.
 */
namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    using TelriRa.AutomationPortal.Api;
    using TelriRa.AutomationPortal.Api.Connection;
    using TelriRa.AutomationPortal.Api.Connection.Protocols;
    using TelriRa.AutomationPortal.Api.ComponentModel;
    using TelriRa.AutomationPortal.Api.Controls;
    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.IOs;
    using TelriRa.AutomationPortal.Api.Issues;
    using TelriRa.AutomationPortal.Data.Private;
    using TelriRa.CoDeSysDeviceTypePlugin.Api.Logic;
    using TelriRa.CoDeSysPlugin.Contract.Connection;
    using SlotType = TelriRa.AutomationPortal.Api.IOs.SlotType;
    using Microsoft.Practices.ServiceLocation;
    using System;
    using System.Collections.Specialized;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;

    [Serializable]
    public class IOObject : IOObjectBase, IHasSubPortalObjects, IIONode, ICoDeSysMappable
    {
        // Fields
        /// <summary>
        ///     The cached reference to the <see cref="IIssueService"/>. Do not use this reference directly, use the <see cref="IssueService"/>
        ///     property instead.
        /// </summary>
        private IIssueService m_IssueService;

        /// <summary>
        /// Helper built around this node; its Issue property carries the outcome of the last
        /// order/power verification and is reset to null before each run.
        /// </summary>
        private IOSlotLogic m_IOSlotLogic;

        // Methods
        protected IOObject() : this(false)
        {
        }

        /// <summary>
        /// With subscribeToEvents false, which is what the protected constructor passes, slot
        /// changes are not observed until EnableSlotCollectionChanges or AttachToPortalObjects is
        /// called. Assigning the empty collection through the setter leaves PowerConsumption at 0.
        /// </summary>
        public IOObject(Boolean subscribeToEvents)
        {
            m_IOSlotLogic = new IOSlotLogic(this);

            // Only a "Protocols" change, matched ignoring case, is acted on: it makes every slot
            // refresh its protocol.
            this.PropertyChanged += this.OnDevicePropertyChanged;
            this.Slots = new ReordableObservableCollection<IOSlotObject>();
            if (subscribeToEvents)
            {
                this.EnableSlotCollectionChanges();
            }
        }
        
        /// <summary>
        /// Null when Device is not an IODevice; HandleDroppedSource then ignores every drop.
        /// </summary>
        private IODevice IODevice => this.Device as IODevice;

        // Properties
        public Guid GeneratedCoDeSysGuid { get; set; }
        /// <summary>
        /// Stored in the base property bag; the setter recomputes PowerConsumption from the new
        /// collection.
        /// </summary>
        public ReordableObservableCollection<IOSlotObject> Slots
        {
            get
            {
                return base.GetValue<ReordableObservableCollection<IOSlotObject>>("Slots");
            }
            set
            {
                base.SetValue<ReordableObservableCollection<IOSlotObject>>(value, "Slots");
                this.UpdateSlotPowerConsumptions();
            }
        }
        public Int32 PowerConsumption { get; set; }
        /// <summary>
        /// Adds only positive slot powers to Power; negative ones count as consumption instead.
        /// Example: Power 100 with slots of +50 and -30 gives 150.
        /// </summary>
        public Int32 AvailablePower
        {
            get
            {
                var totalUsedPower = this.Slots.Where(x => x.Power > 0).Sum(x => x.Power);
                return this.Power + totalUsedPower;
            }
        }
        /// <summary>
        /// Builds a new list on each call, so changing the returned list does not change Slots.
        /// </summary>
        [XmlIgnore]
        public List<IPortalObject> SubPortalObjects
        {
            get
            {
                List<IPortalObject> list = new List<IPortalObject>();
                list.AddRange(this.Slots);
                return list;
            }
        }

        public Int32 ReadOffset { get; set; }
        public Int32 WriteOffset { get; set; }

        /// <summary>
        /// Raised with null event arguments after each reprocessing of the slot collection.
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> SubPortalObjectsChanged;

        // Properties
        private IIssueService IssueService => this.m_IssueService ?? (this.m_IssueService = ServiceLocator.Current.GetInstance<IIssueService>());

        /// <summary>
        /// Returns a copied list, not a live view of Slots.
        /// </summary>
        IEnumerable<IIOSlot> IIONode.Slots => this.Slots.Cast<IIOSlot>().ToList();

        // Methods
        void IIONode.RemoveSlot(IIOSlot slot)
        {
            // Removing the slot fires CollectionChanged if tracking is on; the slot's handler is
            // then detached so later edits to the removed slot no longer reprocess this node.
            this.Slots.Remove(slot as IOSlotObject);
            ((INotifyPropertyChanged)slot).PropertyChanged -= this.OnHasChanged;
        }

        private void RefreshSlotProtocols()
        {
            this.UpdateSlotProtocols();
        }

        protected override Boolean CanHandleDroppedSource(Object source)
        {
            return this.IsValidDropTargetForObject(source);
        }

        /// <summary>
        /// Objects that are not slots fall back to the base rule. A slot is accepted only when both
        /// its device and this node's device are IODeviceBase with equal ProductFamily ignoring
        /// case, so "abc" matches "ABC".
        /// </summary>
        public override Boolean IsValidDropTargetForObject(Object obj)
        {
            IOSlotObject slot = obj as IOSlotObject;
            if (slot == null)
            {
                return base.IsValidDropTargetForObject(obj);
            }

            IODeviceBase deviceForSlot = slot.Device as IODeviceBase;
            IODeviceBase parentDevice = this.Device as IODeviceBase;

            if (deviceForSlot == null || parentDevice == null)
            {
                return false;
            }

            // Check if the device is valid for this slot
            return String.Equals(deviceForSlot.ProductFamily, parentDevice.ProductFamily, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Checks run in order: expansion count, input bits, output bits. The first one that fails
        /// posts an error issue and returns without adding the slot.
        /// </summary>
        protected override void HandleDroppedSource(Object source)
        {
            if (this.IODevice == null)
            {
                return;
            }

            IOSlotObject slot = source as IOSlotObject;
            if (slot == null)
            {
                return;
            }

            // Example: with MaxExpansion 4 and four slots present, a fifth is rejected.
            if (this.Slots.Count >= this.IODevice.MaxExpansion)
            {
                Add(PluginTexts.DockableConfigurationTooManySlotsIssueTitle, string.Format(PluginTexts.DockableConfigurationTooManySlotsIssueMessage, this.IODevice.MaxExpansion));
                return;
            }

            // Uses the first protocol of the first Ethernet port, or of the first serial port if
            // there is none; with no port or protocol the bit sums are 0 and both size checks
            // pass.
            CommunicationPort communicationPort = base.EthernetPorts.Cast<CommunicationPort>().Concat(base.SerialPorts).FirstOrDefault();
            Protocol protocol = communicationPort?.Protocols.FirstOrDefault();

            // Sizes are summed in bits while InputMaxSize is in bytes. Example: InputMaxSize 2
            // allows 16 bits; a total of 20 bits is rejected and the message reports
            // Math.Ceiling(20/8) = 3 bytes.
            int newInputSize = Add(protocol, slot, true) + this.Slots.Sum(x => Add(protocol, x, true));
            if (newInputSize > IODevice.InputMaxSize * 8)
            {
                Add(PluginTexts.DockableConfigurationTooLargeInputIssueTitle, string.Format(PluginTexts.DockableConfigurationTooLargeInputIssueMessage, this.IODevice.InputMaxSize, Math.Ceiling(newInputSize / 8d)));
                return;
            }

            // Same check for output entries, against OutputMaxSize.
            int newOutputSize = Add(protocol, slot, false) + this.Slots.Sum(x => Add(protocol, x, false));
            if (newOutputSize > IODevice.OutputMaxSize * 8)
            {
                Add(PluginTexts.DockableConfigurationTooLargeOutputIssueTitle, string.Format(PluginTexts.DockableConfigurationTooLargeOutputIssueMessage, this.IODevice.OutputMaxSize, Math.Ceiling(newOutputSize / 8d)));
                return;
            }

            this.Slots.Add(slot);
        }

        /// <summary>
        ///     Gets the bit length of the existing slot's struct entries for the
        ///     <see cref="Protocol"/>.
        /// </summary>
        ///
        /// <param name="protocol">
        ///     The protocol.
        /// </param>
        ///
        /// <param name="ioSlot">
        ///     The existing slot.
        /// </param>
        ///
        /// <param name="isInput">
        ///     Are the bits defined as input.
        /// </param>
        ///
        /// <returns>
        ///     The bit length.
        /// </returns>
        private Int32 Add(Protocol protocol, IOSlotObject ioSlot, Boolean isInput)
        {
            if (protocol == null)
            {
                return 0;
            }

            // Casts the slot's device to IOSlotDevice and takes the first struct definition whose
            // protocol list contains the protocol's name.
            SlotStructDefinition structDefinition = ((IOSlotDevice)ioSlot.Device).StructDefinitions
                .FirstOrDefault(x => x.Protocols.Contains(protocol.Name));

            if (structDefinition == null)
            {
                return 0;
            }

            // Keeps only the entries whose direction matches isInput.
            var structEntries = structDefinition.StructEntries.Where(x => isInput == x.IsInput);

            return structEntries.Sum(x => x.BitLen);
        }
        
        /// <summary>
        /// Ordinal changes are skipped; any other slot property change runs the full reprocessing.
        /// </summary>
        private void OnHasChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Ordinal")
            {
                return;
            }

            this.OnHasChanged(sender, (NotifyCollectionChangedEventArgs)null);
        }

        /// <summary>
        /// Posts an error issue through the lazily resolved issue service; the action passed to the
        /// context does nothing.
        /// </summary>
        private void Add(String caption, String body)
        {
            var context = new IssueContext(this, caption, body, x => { }, IssueType.Error)
            {
                Message = body
            };
            this.IssueService.Issues.Add(context);
        }

        /// <summary>
        /// Handlers are detached while names, power and parents are updated, so that those
        /// assignments, if they raise PropertyChanged, do not re-enter this method. Tracking is
        /// restored before listeners are notified and a build is flagged.
        /// </summary>
        private void OnHasChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            // Empties the node's issue list one entry at a time from the front, before
            // verification adds fresh results.
            while (this.Issues.Count > 0)
            {
                this.Issues.RemoveAt(0);
            }

            this.VerifySlotOrderAndPowerConsumption();

            this.FirePropertyChanged(() => this.Slots);
            this.DisableSlotCollectionChanges();
            this.UpdateSlotNames();
            this.UpdateSlotPowerConsumptions();
            this.UpdateSlotParents(this.Slots);
            this.EnableSlotCollectionChanges();
            this.OnSubPortalObjectsChanged();
            this.IsBuildRequired = true;
        }

        /// <summary>
        /// Each call adds another subscription to the collection and to every current slot, so
        /// calls should be paired with DisableSlotCollectionChanges.
        /// </summary>
        public void EnableSlotCollectionChanges()
        {
            this.Slots.CollectionChanged += this.OnHasChanged;
            foreach (IOSlotObject i in this.Slots)
            {
                i.PropertyChanged += this.OnHasChanged;
            }
        }

        public void DisableSlotCollectionChanges()
        {
            this.Slots.CollectionChanged -= this.OnHasChanged;
            foreach (IOSlotObject i in this.Slots)
            {
                i.PropertyChanged -= this.OnHasChanged;
            }
        }

        /// <summary>
        /// Reprocesses only when the changed entity is one of this node's slots.
        /// </summary>
        private void OnSlotChanged(EntityPropertyChangedEventHandler<PortalObject> e)
        {
            if (this.Slots.Contains<PortalObject>(e.Entity))
            {
                this.OnHasChanged(this, (NotifyCollectionChangedEventArgs)null);
            }
        }

        /// <summary>
        /// Runs after the base has resolved references, then starts tracking and refreshes
        /// verification, power and names; slot parents are not reassigned here.
        /// </summary>
        public override void AttachToPortalObjects(Func<Guid, IPortalObject> portalObjectProvider)
        {
            base.AttachToPortalObjects(portalObjectProvider);
            this.EnableSlotCollectionChanges();
            this.VerifySlotOrderAndPowerConsumption();
            this.UpdateSlotPowerConsumptions();
            this.UpdateSlotNames();
        }

        /// <summary>
        /// Output slots and all other slots are numbered separately from 1. Example: Input, Output,
        /// Input gives "Slot 1", "Slot 1", "Slot 2".
        /// </summary>
        public void UpdateSlotNames()
        {
            Int32 outputIndex = 1;
            Int32 inputIndex = 1;
            foreach (IOSlotObject i in this.Slots)
            {
                if (i.SlotType == SlotType.Output)
                {
                    i.Name = string.Format("Slot {0}", outputIndex++);
                    continue;
                }

                i.Name = string.Format("Slot {0}", inputIndex++);
            }
        }

        /// <summary>
        ///     Update each slot's reference to the protocol on its parent.
        /// </summary>
        private void UpdateSlotProtocols()
        {
            foreach (IOSlotObject slotObject in this.Slots)
            {
                slotObject.UpdateProtocol();
            }
        }

        private void UpdateSlotParents(IEnumerable<IIOSlot> slots)
        {
            foreach (IIOSlot slot in slots)
            {
                slot.Parent = this;
            }
        }

        /// <summary>
        /// Points every slot back at this node and republishes Slots after the device changes.
        /// </summary>
        protected override void OnDeviceUpdated()
        {
            base.OnDeviceUpdated();
            this.UpdateSlotParents(this.Slots);
            this.FirePropertyChanged(() => this.Slots);
            this.UpdateSlotPowerConsumptions();
        }

        /// <summary>
        /// The order check runs only when some serial or Ethernet port has a protocol named
        /// PluginIdentity.DefaultProtocol, ignoring case.
        /// </summary>
        protected virtual void VerifySlotOrder()
        {
            if (this.SerialPorts.Cast<CommunicationPort>().Concat(this.EthernetPorts).OfType<CommunicationPort>().Any((port) => port.Protocols.Any((protocol) => protocol.Name.Equals(PluginIdentity.DefaultProtocol, StringComparison.InvariantCultureIgnoreCase))))
            {
                m_IOSlotLogic.VerifySlotOrder();
            }
        }

        private void UpdateSlotPowerConsumptions()
        {
            // Negates and sums only negative slot powers. Example: -30, -20 and +50 give 50.
            this.PowerConsumption = this.Slots.Where(x => x.Power < 0).Sum(x => -x.Power);
        }

        /// <summary>
        /// Fires once: on the first PowerConsumption change it unsubscribes itself, then
        /// reverifies.
        /// </summary>
        private void OnSlotBusOnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "PowerConsumption")
            {
                return;
            }

            ((IOSlotObject)sender).PropertyChanged -= this.OnSlotBusOnPropertyChanged;
            this.VerifySlotOrderAndPowerConsumption();
        }

        private void OnSubPortalObjectsChanged()
        {
            if (this.SubPortalObjectsChanged == null)
            {
                return;
            }
            this.SubPortalObjectsChanged(this, null);
        }
        
        /// <summary>
        /// The order check, which may be skipped, runs before the power check. If either one leaves
        /// an Issue, it is reset and added to this node's Issues. Existing issues are not cleared
        /// here.
        /// </summary>
        public void VerifySlotOrderAndPowerConsumption()
        {
            m_IOSlotLogic.Issue = null;
            this.VerifySlotOrder();
            m_IOSlotLogic.VerifySlotPowerConsumption();

            if (m_IOSlotLogic.Issue != null)
            {
                m_IOSlotLogic.Issue.Reset();
                this.Issues.Add(m_IOSlotLogic.Issue);
            }
        }

        private void OnDevicePropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (String.Equals(e.PropertyName, "Protocols", StringComparison.InvariantCultureIgnoreCase))
            {
                this.RefreshSlotProtocols();
            }
        }
    }
}
