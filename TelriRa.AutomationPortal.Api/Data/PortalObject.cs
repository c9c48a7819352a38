/*
 * Abstract base for portal objects, holding an id, a name, a font colour, an optional device with
 * its bill-of-materials items, documents and a list of named properties. Most values go through
 * the inherited GetValue/SetValue helpers, while the lock flags, font brush and newer-version flag
 * use fields and raise their own change notifications. Device and FontBrush are marked XmlIgnore,
 * so DeviceId and FontColor are what XML serialization writes and reads. Derived classes customise
 * creation, device changes and drag-and-drop through virtual hooks, which the explicit interface
 * members forward to.
 */
using System;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Bom;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Drawing;
using TelriRa.AutomationPortal.Api.Devices;
using Microsoft.Practices.ServiceLocation;
using System.Windows.Media;
using TelriRa.AutomationPortal.Api.Solutions;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.AutomationPortal.Api.Data
{
    [Serializable]
    public abstract class PortalObject : NotifyPropertyChanged, IPortalObject, IBomItemContainer
    {

        #region Ctors

        /// <summary>
        /// Each new instance gets a fresh Guid and is a workspace root object by default; the font
        /// is set through the FontBrush setter, so FontColor also starts as black.
        /// </summary>
        protected PortalObject()
        {
            Id = Guid.NewGuid();
            FontBrush = Brushes.Black;
            Properties = new List<Property>();
            m_Documents = new List<Document>();
            IsWorkspaceRootObject = true;
        }

        #endregion

        #region Variables

        private IEnumerable<BomItem> m_BomItems;
        private List<Document> m_Documents;
        private Brush m_FontBrush;
        private Color m_FontColor;
        private bool m_NewerDeviceVersionExists = false;
        private bool m_IsPositionLocked;
        private bool m_IsLocked;

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the data id.
        /// </summary>
        public Guid Id
        {
            get { return GetValue<Guid>(() => Id); }
            set { SetValue<Guid>(value, () => Id); }
        }
        /// <summary>
        /// Gets or sets a value that determines whether this
        /// icon data object should be represented on the workspace root.
        /// </summary>
        public virtual bool IsWorkspaceRootObject
        {
            get { return GetValue<bool>(() => IsWorkspaceRootObject); }
            set { SetValue<bool>(value, () => IsWorkspaceRootObject); }
        }
        /// <summary>
        /// Gets or sets the Name value.
        /// </summary>
        public string Name
        {
            get { return GetValue<string>(() => Name); }
            set { SetValue<string>(value, () => Name); }
        }
        /// <summary>
        /// Gets or sets the Foreground value.
        /// </summary>
        [XmlIgnore()]
        public Brush FontBrush
        {
            get { return m_FontBrush; }
            set
            {
                m_FontBrush = value;
                // The value must be a non-null SolidColorBrush, because the cast reads its colour
                // to keep FontColor in step; any other brush type fails the cast.
                m_FontColor = ((SolidColorBrush)value).Color;
                FirePropertyChanged(() => FontColor);
            }
        }
        /// <summary>
        /// Gets or sets the Foreground value.
        /// </summary>
        public Color FontColor
        {
            get { return m_FontColor; }
            set
            {
                // The new brush is built on the application's dispatcher thread and Invoke blocks
                // until it is assigned, so this setter can be called from any thread but needs
                // Application.Current to exist.
                Application.Current.Dispatcher.Invoke(new System.Action(() => FontBrush = new SolidColorBrush(value)));
            }
        }

        public string DeviceId
        {
            // While a Device is attached, its Id takes precedence; the stored value is returned
            // only when Device is null.
            get { return Device == null ? GetValue<string>(() => DeviceId) : Device.Id; }
            set
            {
                // Setting the id while a device is attached fails the assertion, since the getter
                // would ignore the new value anyway.
                Assert.IsNull(Device, "Cannot set DeviceId if Device is set.");
                SetValue<string>(value, () => DeviceId);
            }
        }

        [XmlIgnore()]
        public Devices.Device Device
        {
            get { return GetValue<Devices.Device>(() => Device); }
            set
            {
                // OnDeviceUpdated runs only when SetValue returns true, giving derived classes a
                // hook on device changes.
                if (SetValue<Devices.Device>(value, () => Device))
                {
                    OnDeviceUpdated();
                }
            }
        }

        [XmlIgnore]
        public bool NewerDeviceVersionExists
        {
            get { return m_NewerDeviceVersionExists; }
            set { m_NewerDeviceVersionExists = value; FirePropertyChanged(() => NewerDeviceVersionExists); }
        }

        [XmlIgnore]
        public bool ModelInitialized { get; set; }

        public virtual string ImageUri
        {
            get { return Device != null ? Device.AbsoluteImageUri : string.Empty; }
        }

        public IEnumerable<BomItem> BomItems
        {
            // Never returns null: with no device, an empty array stands in for the missing list.
            get { return BomInfo == null ? new BomItem[] { } : BomInfo; }
        }
        public List<Document> Documents
        {
            get { return m_Documents; }
        }

        public virtual WorkspaceZIndexGroup ZIndexGroup
        {
            get { return WorkspaceZIndexGroup.Second; }
        }

        public bool IsPositionLocked
        {
            get { return m_IsPositionLocked; }
            set { m_IsPositionLocked = value; FirePropertyChanged(() => IsPositionLocked); }
        }

        public bool IsLocked
        {
            get { return m_IsLocked; }
            set { m_IsLocked = value; FirePropertyChanged(() => IsLocked); }
        }

        public virtual List<BomItem> BomInfo
        {
            get
            {
                var device = Device;
                if (device == null)
                    return null;
                // Copies the device's items into a new list on every call, so adding or removing
                // entries in the result leaves the device's collection unchanged.
                return device.BomInfo.ToList();
            }
        }

        #endregion

        #region InvokeMethods

        /// <summary>
        /// Create. Allow derived class to do special actions when
        /// this object instance is cloned. Typically serializablity constructors
        /// must be in place in the derived object and this method is in place
        /// to handle non serializable things that are not cloned.
        /// </summary>
        public virtual bool OnCreating()
        {
            // The base implementation always agrees; derived classes can override it to return
            // false.
            return true;
        }

        public virtual void OnCreated()
        {
        }

        /// <summary>
        /// Attaches to any other PortalObjects used by this one eg
        /// SolutionRecords. Used when the record is loaded and we need to snap to
        /// existing duplicates.
        /// </summary>
        public virtual void AttachToPortalObjects(System.Func<Guid, IPortalObject> portalObjectProvider)
        {

        }

        protected virtual void OnDeviceUpdated()
        {

        }

        #endregion

        IDevice IPortalObject.Device
        {
            get { return Device; }
            // Only a concrete Device is kept: any other IDevice implementation becomes null
            // through the as-cast and so clears Device.
            set { Device = value as Device; }
        }

        /// <summary>
        /// Gets the image URI.
        /// </summary>
        string IPortalObject.ImageUri
        {
            get { return ImageUri; }
        }

        public virtual List<Property> Properties { get; private set; }

        /// <summary>
        /// Fired when individual property values are changed. Used in commands to update buttons etc.
        /// </summary>
        public void PropertyValueChanged(Property property)
        {
            // Raises one notification for the whole Properties list whichever property changed, so
            // anything bound to Properties refreshes.
            FirePropertyChanged(() => Properties);
        }

        public string GetPropertyValueOrDefault(string propertyName, string defaultValue)
        {
            // Names are compared with case-sensitive ordinal equality and the first match wins on
            // duplicates; a missing name yields defaultValue, while a found property returns its
            // Value even if that is null.
            var prop = Properties.FirstOrDefault(p => p.Name == propertyName);
            if (prop != null)
                return prop.Value;
            return defaultValue;
        }

        #region Drag and Drop

        /// <summary>
        /// Cheap checks come first: a locked target, a source that is not a portal object, a source
        /// device without solutions, or a target that is not a device portal object each refuse the
        /// drop. Only then is the selector service fetched, and the drop is valid if any of the
        /// source device's solutions has all required targets available on this object.
        /// </summary>
        public virtual bool IsValidDropTargetForObject(object obj)
        {
            if (IsLocked)
                return false;
            var source = obj as IPortalObject;
            if (source == null)
                return false;
            var device = source.Device as ISolutionDevice;
            if (device == null)
                return false;
            if (!device.Solutions.Any())
                return false;
            var dropTargetObject = this as IDevicePortalObject;
            if (dropTargetObject == null)
                return false;
            var targetDevice = dropTargetObject;
            var selectorService = ServiceLocator.Current.GetInstance<ISolutionPartTargetSelectorService>();
            return device.Solutions.Any(s => selectorService.HasAllRequiredAvailableTargets(s, targetDevice));
        }

        protected virtual bool CanHandleDroppedSource(object source)
        {
            // The base type accepts no dropped sources; derived classes override this pair to
            // handle drops.
            return false;
        }

        protected virtual void HandleDroppedSource(object source)
        {
        }
        /// <summary>
        /// The explicit IDropTarget members forward to the protected virtual pair, so overrides
        /// also take effect through the interface.
        /// </summary>
        bool IDropTarget.CanHandleDroppedSource(object source)
        {
            return CanHandleDroppedSource(source);
        }

        void IDropTarget.HandleDroppedSource(object source)
        {
            HandleDroppedSource(source);
        }

        #endregion

    }
}
