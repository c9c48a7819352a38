/*
 * Models an I/O slot that holds a collection of pins and works out its input and output bit sizes
 * from the slot type of its attached device. When pins are added, each one gets this slot as its
 * parent. When the slot's Name changes, which the slot learns from its own PropertyChanged event,
 * every pin is asked to update its dependent pins. GetPins builds a new set of pins from the first
 * struct definition of the device that lists the given protocol, flattening nested struct entries
 * depth-first. A device update raises a change notification for SlotType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using SlotType = TelriRa.AutomationPortal.Api.IOs.SlotType;
using TelriRa.Common.DragDrop;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    [Serializable]
    public class IOSlotObject : IOObjectBase, IIOSlot, IPortalObjectOwner, IDraggable
    {
        #region Constructors
        public IOSlotObject()
        {
            // Create Collections
            Pins = new ObservableCollection<IOPin>();
            // Subscribing to its own PropertyChanged lets a Name change raised by the base class's
            // notification reach OnNameChanged; the property name is matched ignoring case.
            PropertyChanged += OnPropertyChanged;
            // The handler is attached only here; because Pins has a private setter, this
            // collection is the one it stays attached to.
            Pins.CollectionChanged += OnPinsCollectionChanged;
        }
        #endregion Constructors

       
        #region Public properties

        public double RawMin
        {
            get
            {
                return GetValue<double>();
            }
            set
            {
                SetValue(value);
            }
        }
        
        public double RawMax
        {
            get
            {
                return GetValue<double>();
            }
            set
            {
                SetValue(value);
            }
        }



        /// <summary>
        /// A slot is never a workspace root object; values given to the setter are discarded.
        /// </summary>
        public override bool IsWorkspaceRootObject
        {
            get { return false; }
            set { }
        }

        [XmlIgnore]
        public SlotType SlotType
        {
            get
            {
                if (Device != null)
                {
                    return ((IOSlotDevice) Device).SlotType;
                }
                // With no device, the slot type is the enum's zero value.
                return 0;
            }
        }

        [XmlIgnore]
        public int InputBitSize
        {
            get
            {
                var slotType = SlotType;

                // Byte-wide input slots count 8 bits per pin and digital input slots 1 bit per
                // pin, so four pins give 32 or 4 bits; any other slot type has no input bits.
                switch (slotType)
                {
                    case SlotType.Input:
                        return Pins.Count*8;

                    case SlotType.DigitalInput:
                        return Pins.Count;

                    default:
                        return 0;
                }
            }
        }

        [XmlIgnore]
        public int OutputBitSize
        {
            get
            {
                var slotType = SlotType;

                // This mirrors InputBitSize: Output counts 8 bits per pin and DigitalOutput 1 bit
                // per pin, so three pins give 24 or 3 bits; other types give 0.
                switch (slotType)
                {
                    case SlotType.Output:
                        return Pins.Count*8;

                    case SlotType.DigitalOutput:
                        return Pins.Count;

                    default:
                        return 0;
                }
            }
        }

        



        public ObservableCollection<IOPin> Pins { get; private set; }

        [XmlIgnore]
        public int TotalPowerConsumption { get; set; }

        [XmlIgnore]
        public int AvailablePower { get; set; }

        /// <summary>
        /// The pins are yielded lazily and each enumeration creates new IOPin instances; they are
        /// not added to Pins. If none of the device's struct definitions lists protocolName, the
        /// sequence is empty.
        /// </summary>
        public IEnumerable<IIOPin> GetPins(string protocolName)
        {
            var slotType = (IOSlotDevice)Device;
            var structDefinition = slotType.StructDefinitions.FirstOrDefault(sd => sd.Protocols.Contains(protocolName));

            if (structDefinition == null)
            {
                yield break;
            }

            foreach (var entry in GetSlotStructEntries(structDefinition.StructEntries))
            {
                var pin = new IOPin(this)
                {
                    Name = entry.Name,
                    
                    IsInput = entry.IsInput,
                   
                };

                yield return pin;
            }
        }

        /// <summary>
        /// Entries are visited depth-first in pre-order: a named entry comes before its
        /// sub-entries, and an entry with a null or empty name is skipped while its children are
        /// still visited, so unnamed A with children B and C yields B, then C.
        /// </summary>
        private IEnumerable<SlotStructEntry> GetSlotStructEntries(IEnumerable<SlotStructEntry> structEntries)
        {
            foreach (var entry in structEntries)
            {
                if (!String.IsNullOrEmpty(entry.Name))
                {
                    yield return entry;
                }

                foreach (var subEntry in GetSlotStructEntries(entry.StructEntries))
                {
                    yield return subEntry;
                }    
            }
            
        }
        #endregion Public properties

        protected void OnNameChanged()
        {
            FireAndUpdateDependingPins();
        }

        internal void FireAndUpdateDependingPins()
        {
            foreach (var pin in Pins)
            {
                pin.UpdateDependingPins();
            }
        }

        /// <summary>
        /// Raising a change for Pins tells listeners to read the pins again without changing the
        /// collection itself.
        /// </summary>
        internal void UpdateProtocol() => FirePropertyChanged(nameof(Pins));

        private void OnPinsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions are handled, and OfType skips any new item that is not an IIOPin.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (IIOPin pin in e.NewItems.OfType<IIOPin>())
                {
                    pin.Parent = this;
                }
            }
        }

        protected override void OnDeviceUpdated()
        {
            base.OnDeviceUpdated();
            // SlotType is computed from Device and has no setter that could raise a notification,
            // so this tells listeners to read it again.
            FirePropertyChanged(() => SlotType);
        }

        #region IDraggable implementation

        public IPortalObject PortalObject
        {
            get { return this; }
        }

        private bool m_IsSelected;

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                // Returning early on an unchanged value keeps IsSelected from being raised when
                // nothing changed.
                if(m_IsSelected==value)
                    return;
                m_IsSelected = value;
                FirePropertyChanged("IsSelected");
            }
        }

        public int ItemIndex { get; set; }

        #endregion

        protected IIONode Parent { get; set; }
       

        /// <summary>
        /// This explicit implementation lets callers that hold the slot as an IIOSlot read and set
        /// the parent, while the class property stays protected.
        /// </summary>
        IIONode IIOSlot.Parent
        {
            get { return Parent; }
            set { Parent = value; }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, "Name", StringComparison.InvariantCultureIgnoreCase))
            {
                OnNameChanged();
            }
        }
    }
}
