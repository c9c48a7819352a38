/*
 * Serializable connection between two ConnectedObject endpoints. Most of its state (endpoints, Id,
 * Device, lock flag and font brush) is read and written through the base class's GetValue and
 * SetValue. Each instance starts with a new Guid and a black font brush. AttachToPortalObjects
 * fills in each endpoint's PortalObject by looking up that endpoint's Id. The drop and creation
 * hooks accept everything and do nothing.
 */
namespace TelriRa.ValriTec.WarpPlugin.Connection
{
    using System;
    using System.Windows.Media;
    using System.Xml.Serialization;

    using AutomationPortal.Api.Connection;
    using AutomationPortal.Api.ComponentModel;
    using AutomationPortal.Api.Data;
    using AutomationPortal.Api.Devices;
    using AutomationPortal.Api.Drawing;

    [Serializable]
    public sealed class CloudConnectionObject : NotifyPropertyChanged, IConnectionObject
    {
        internal CloudConnectionObject()
        {
            Id = Guid.NewGuid();
            FontBrush = Brushes.Black;
        }

        /// <summary>
        /// This constructor chains to the parameterless one, so a fresh Id and black brush are set
        /// before the endpoints are assigned.
        /// </summary>
        internal CloudConnectionObject(ConnectedObject first, ConnectedObject second) 
            : this()
        {
            First = first;
            Second = second;
        }

        public ConnectedObject First
        {
            get => GetValue<ConnectedObject>();
            set => SetValue<ConnectedObject>(value);
        }

        public ConnectedObject Second
        {
            get => GetValue<ConnectedObject>();
            set => SetValue<ConnectedObject>(value);
        }

        public bool CanHandleDroppedSource(object source) => true;

        public void HandleDroppedSource(object source)
        {
        }

        public bool IsValidDropTargetForObject(object obj) => true;

        public bool OnCreating() => true;

        public void OnCreated()
        {
        }

        public void AttachToPortalObjects(Func<Guid, IPortalObject> portalObjectProvider)
        {
            if(portalObjectProvider == null)
            {
                throw new ArgumentNullException(nameof(portalObjectProvider));
            }

            // First and Second must already be set, or this throws NullReferenceException.
            // Whatever the lookup returns, including null, is stored as is.
            First.PortalObject = portalObjectProvider.Invoke(First.Id);
            Second.PortalObject = portalObjectProvider.Invoke(Second.Id);
        }

        public bool IsWorkspaceRootObject => true;

        public string Name { get; set; }

        public Guid Id
        {
            get => GetValue<Guid>();
            set => SetValue<Guid>(value);
        }

        public string ImageUri => string.Empty;

        [XmlIgnore]
        public IDevice Device
        {
            get => GetValue<IDevice>();
            set => SetValue<IDevice>(value);
        }

        public string DeviceId
        {
            // While a Device is attached, its id takes precedence and the stored value is ignored.
            get => Device != null ? Device.Id : GetValue<string>();
            set
            {
                // Any assignment while Device is non-null throws, even if the new value equals the
                // device id.
                if (Device != null) throw new ArgumentException("This portal object can't have a device. Device id is always the id of the object itself");
                SetValue<string>(value);
            }
        }

        /// <summary>
        /// There is no setter or initializer, so this always stays at the enum's default value.
        /// </summary>
        public WorkspaceZIndexGroup ZIndexGroup { get; }

        public bool IsPositionLocked { get; set; }

        /// <summary>
        /// This is stored separately from IsPositionLocked; the two flags are independent.
        /// </summary>
        bool IPortalObject.IsLocked
        {
            get => GetValue<bool>();
            set => SetValue<bool>(value);
        }

        [XmlIgnore]
        public Brush FontBrush
        {
            get => GetValue<Brush>();
            set => SetValue<Brush>(value);
        }

        public bool NewerDeviceVersionExists { get; set; }

        public string FirstDriverName { get; set; }

        public string SecondDriverName { get; set; }

        /// <summary>
        /// These explicit implementations expose the concrete endpoints to callers that only see
        /// IConnectionObject.
        /// </summary>
        IConnectedObject IConnectionObject.First => First;

        IConnectedObject IConnectionObject.Second => Second;
    }
}
