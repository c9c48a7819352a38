/*
 * Represents a device inside the automation portal and keeps its Ethernet, serial and custom
 * communication ports, build flags and validation issues. When the underlying device is updated,
 * OnDeviceUpdated fills any unset port collections from the device, copies station numbers and IP
 * addresses back onto the device's matching ports, and then subscribes to port and device change
 * events. A change to any subscribed port raises a CommunicationPorts notification, revalidates
 * the Ethernet addresses and marks the device as needing a build. A change to any referenced
 * solution, except its station count, also marks a build as required.
 */
using System;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Connection;
using System.Linq;
using TelriRa.AutomationPortal.Api.Devices;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Net;
using System.Xml.Serialization;
using System.IO;
using System.Collections.ObjectModel;
using TelriRa.AutomationPortal.Api.Issues;
using TelriRa.AutomationPortal.Api.Bom;
using TelriRa.AutomationPortal.Api.Target;
using System.Resources;
using TelriRa.AutomationPortal.Api.Localization;

namespace TelriRa.AutomationPortal.Api.Data
{
    [Serializable]
    public class DevicePortalObject : PortalObject, IDevicePortalObject, IConnectablePortalObject
    {
        #region Private Fields
        /// <summary>
        /// Port arrays are kept in plain fields rather than the GetValue/SetValue store, so their
        /// setters raise change notifications themselves.
        /// </summary>
        private EthernetPort[] m_DeviceEthernetPorts;
        private SerialPort[] m_DeviceSerialPorts;
        #endregion

        public DevicePortalObject()
        {
            // Both collections are created here so that AttachToPortalObjects and the validation
            // code can use them without a null check.
            SolutionPartReferences = new List<SolutionPartReference>();

            Issues = new ObservableCollection<IssueContext>();
        }

        #region Properties
        /// <summary>
        /// Gets or sets if a build of the device is required
        /// </summary>
        public virtual bool IsBuildRequired
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }


        /// <summary>
        /// Gets or sets IsBuilding
        /// </summary>
        public bool IsBuilding
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// The key used to locate the template for this type of device.
        /// </summary>
        public string RelativeDataTemplateKey { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this portal object represents an Ix target device.
        /// </summary>
        public bool IsIxTarget { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this entity represents a CoDeSys target device
        /// </summary>
        public bool IsCoDeSysTarget { get; set; }

        /// <summary>
        /// Gets or sets device ethernet ports
        /// </summary>
        public EthernetPort[] EthernetPorts
        {
            get
            {
                return m_DeviceEthernetPorts;
            }
            set
            {
                m_DeviceEthernetPorts = value;
                // Validation runs on every assignment, so replacing the array immediately adds or
                // clears address issues for the new ports.
                ValidateEthernetPorts();
                FirePropertyChanged(() => EthernetPorts);
            }
        }

        /// <summary>
        /// Gets or sets device serial ports
        /// </summary>
        public SerialPort[] SerialPorts
        {
            get
            {
                return m_DeviceSerialPorts;
            }
            set
            {
                m_DeviceSerialPorts = value;
                FirePropertyChanged(() => SerialPorts);
            }
        }

        /// <summary>
        /// Gets or sets custom ports
        /// </summary>
        public List<CustomPort> CustomPorts
        {
            get { return GetValue<List<CustomPort>>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets communication ports of <see cref="TelriRa.AutomationPortal.Api.Connection.EthernetPort"/> and <see cref="TelriRa.AutomationPortal.Api.Connection.SerialPort"/>.
        /// </summary>
        public IEnumerable<ICommunicationPort> CommunicationPorts
        {
            get
            {
                // Ports are returned in a fixed order: serial ports first, then Ethernet ports,
                // then custom ports, with any null collection treated as empty.
                return (SerialPorts ?? Enumerable.Empty<SerialPort>()).Concat<ICommunicationPort>(
                    EthernetPorts ?? Enumerable.Empty<EthernetPort>()).Concat<ICommunicationPort>(
                        CustomPorts ?? Enumerable.Empty<CustomPort>());
            }
        }

        /// <summary>
        /// Gets or sets references to solutions where this device is used
        /// </summary>
        public List<SolutionPartReference> SolutionPartReferences
        {
            get { return GetValue<List<SolutionPartReference>>(); }
            set { SetValue(value); }
        }

        [XmlIgnore]
        public ObservableCollection<IssueContext> Issues { get; private set; }
        #endregion

        #region Event Handling
        /// <summary>
        /// Called when the device is updated
        /// </summary>
        protected override void OnDeviceUpdated()
        {
            base.OnDeviceUpdated();

            // Take the communication ports from the device where not yet set
            if (Device is IConnectableDevice connectableDevice)
            {
                // Each collection is copied from the device only while it is still null, so ports
                // that are already set, for example after deserialization, are kept.
                if (EthernetPorts == null)
                    EthernetPorts = connectableDevice.CommunicationPorts.OfType<EthernetPort>().ToArray();

                if (SerialPorts == null)
                    SerialPorts = connectableDevice.CommunicationPorts.OfType<SerialPort>().ToArray();

                if (CustomPorts == null)
                    CustomPorts = connectableDevice.CommunicationPorts.OfType<CustomPort>().ToList();

                // Then copy station number and IP address to the matching device ports
                foreach (CommunicationPort port in CommunicationPorts.OfType<CommunicationPort>())
                {
                    // A device port matches when its names are equal and each of its conditions
                    // has a portal port condition with the same Property and Value; a device port
                    // with no conditions therefore matches on name alone. Only the first match is
                    // updated.
                    var commonPort = connectableDevice.CommunicationPorts.OfType<CommunicationPort>().FirstOrDefault(p => { return p.Conditions.All(c => { return port.Conditions.Any(pc => { return c.Property == pc.Property && c.Value == pc.Value; }); }) && p.PortName == port.PortName; });
                    if (commonPort != null)
                    {
                        commonPort.StationNumber = port.StationNumber;

                        // Only Ethernet ports carry an IP address, so this copy happens just for
                        // them; serial and custom ports receive only the station number.
                        if (commonPort is EthernetPort ethernetPort)
                            ethernetPort.IPAddress = ((EthernetPort)port).IPAddress;
                    }
                }
            }

            // Subscriptions are made after the collections may have been filled above, so ports
            // copied from the device are also watched.
            AttachToCommunicationPorts();

            // Attach event listener
            Device.PropertyChanged += Device_PropertyChanged;
        }
        #endregion

        void EthernetPort_DnsChanged(string val, string message, EthernetPort port)
        {
            // The issue key is the port name joined to the checked property name, for example port
            // "X1" and "Dns1" give "X1Dns1", so each address field of each port has at most one
            // issue.
            var policyCode = port.PortName + message;
            // An empty value or a parseable IP address counts as valid; in that case every issue
            // with this key is removed.
            if (string.IsNullOrEmpty(val) || IPAddress.TryParse(val, out _))
            {
                // The matches are copied to an array first because removing items while
                // enumerating the live collection would break the enumeration.
                var prevIssue = Issues.Where(obj => object.Equals(obj.State, policyCode)).ToArray();
                for (var i = 0; i < prevIssue.Length; i++)
                {
                    var issue = prevIssue[i];
                    Issues.Remove(issue);
                }
                return;
            }

            var issueMessage = LocalizedString.Get(message, typeof(ApiTexts));
            var issueDetails = "Value: " + val + "<br/>Message: " + issueMessage + "<br/>Device Port name: " + port.PortName + "<br/>";

            // An existing issue for the same key is updated in place rather than duplicated, so
            // repeated validation of one bad value keeps a single entry.
            var issue2 = Issues.FirstOrDefault(obj => object.Equals(obj.State, policyCode));
            if (issue2 == null)
            {
                var msg = Name + ". Check: " + issueMessage;

                issue2 = new IssueContext(this, msg, issueDetails, obj => { }, IssueType.Error, policyCode)
                {
                    Message = issueDetails
                };

                this.Issues.Add(issue2);
            }
            else
            {
                issue2.Message = issueDetails;
            }
        }

        #region Interface Realization
        /// <summary>
        /// See <see cref="IDevicePortalObject.SolutionPartReferences"/> for details.
        /// </summary>
        IList<SolutionPartReference> IDevicePortalObject.SolutionPartReferences
        {
            get { return SolutionPartReferences; }
            // The assigned list must be a List of SolutionPartReference, otherwise the cast throws
            // InvalidCastException.
            set { SolutionPartReferences = (List<SolutionPartReference>)value; }
        }

        /// <summary>
        /// See <see cref="IPortalObject.AttachToPortalObjects"/> for details.
        /// </summary>
        public override void AttachToPortalObjects(Func<Guid, IPortalObject> portalObjectProvider)
        {
            // Each referenced solution found by the provider is watched so that changes to it mark
            // this device as needing a build.
            foreach (var reference in SolutionPartReferences)
            {
                if (portalObjectProvider.Invoke(reference.SolutionId) is SolutionPortalObject solution)
                {
                    // Watch for solution changed
                    solution.PropertyChanged -= Solution_PropertyChanged;
                    // Removing the handler before adding it keeps a single subscription when this
                    // method is called more than once.
                    solution.PropertyChanged += Solution_PropertyChanged;
                }
            }
        }

        public virtual bool SupportsTarget(string targetName)
        {
            // Only the Ix and CoDeSys target names are recognized; any other name, including null,
            // returns false.
            if (targetName == TargetSupportId.IX)
                return this.IsIxTarget;
            else if (targetName == TargetSupportId.CODESYS)
                return this.IsCoDeSysTarget;

            return false;
        }

        IEnumerable<ICommunicationPort> IConnectablePortalObject.CommunicationPorts
        {
            get { return CommunicationPorts; }
        }

        void IConnectablePortalObject.AddCommunicationPort(ICommunicationPort communicationPort)
        {
            // Only custom ports can be added here; Ethernet and serial ports passed in are
            // ignored.
            if (communicationPort is CustomPort customPort)
            {
                CustomPorts.Add(customPort);
                customPort.PropertyChanged += communicationPort_PropertyChanged;
                FirePropertyChanged(() => CommunicationPorts);
            }
        }

        void IConnectablePortalObject.RemoveCommunicationPort(ICommunicationPort communicationPort)
        {
            // As with adding, only custom ports are removed, and their change handler is detached
            // so they no longer trigger builds.
            if (communicationPort is CustomPort customPort)
            {
                CustomPorts.Remove(customPort);
                customPort.PropertyChanged -= communicationPort_PropertyChanged;
                FirePropertyChanged(() => CommunicationPorts);
            }
        }
        #endregion

        #region Protected methods
        protected void DeleteFolderIfExists(string path)
        {
            // The whole containing folder is deleted recursively, not just the file; for example
            // "C:\a\b\file.txt" removes "C:\a\b" and everything under it. A path with no folder
            // part deletes nothing.
            var folder = Path.GetDirectoryName(path);

            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
        #endregion

        #region Private methods
        private void AttachToCommunicationPorts()
        {
            // Every port in CommunicationPorts must implement INotifyPropertyChanged, because the
            // loop casts each one.
            foreach (INotifyPropertyChanged port in CommunicationPorts)
                port.PropertyChanged += communicationPort_PropertyChanged;
        }

        private void communicationPort_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Fire generic property changed to let the UI update
            FirePropertyChanged(() => CommunicationPorts);

            // Ethernet addresses are revalidated on any port change, including changes to serial
            // or custom ports.
            ValidateEthernetPorts();

            // Any port edit makes the current build output out of date.
            IsBuildRequired = true;
        }

        private void Solution_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change to the solution's station count is ignored; every other solution property
            // change requires a rebuild.
            if (e.PropertyName == "NumberOfStations")
                return;

            IsBuildRequired = true;
        }

        /// <summary>
        /// Called when a property has changed.
        /// </summary>
        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Fire generic property changed
            FirePropertyChanged(() => ImageUri);
        }

        private void ValidateEthernetPorts()
        {
            if (EthernetPorts != null)
            {
                // Disabled ports are skipped, so their issues stay as they were until the port is
                // enabled again or its addresses change.
                foreach (EthernetPort port in EthernetPorts.Where(x => x.Enabled))
                {
                    // Each of the five address fields is checked under its own property name,
                    // which becomes part of the issue key.
                    EthernetPort_DnsChanged(port.IPAddress, nameof(port.IPAddress), port);

                    EthernetPort_DnsChanged(port.DefaultGateway, nameof(port.DefaultGateway), port);

                    EthernetPort_DnsChanged(port.Dns1, nameof(port.Dns1), port);

                    EthernetPort_DnsChanged(port.Dns2, nameof(port.Dns2), port);

                    EthernetPort_DnsChanged(port.SubnetMask, nameof(port.SubnetMask), port);
                }
            }
        }
        #endregion
    }
}
