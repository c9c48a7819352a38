/*
 * Device type that keeps its list of communication port configurations in the base class's value
 * store, with a method to announce list changes and an interface view typed as ICommunicationPort.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace TelriRa.AutomationPortal.Api.Devices
{
    /// <summary>
    /// A device with a list of communication
    /// configurations.
    /// </summary>
    [Serializable]
    public class ConnectableDevice : Device, IConnectableDevice
    {
        public ConnectableDevice()
        {
            this.CommunicationPorts = new List<Connection.CommunicationPort>();
        }

        /// <summary>
        /// Gets or sets the list of communication port configurations.
        /// </summary>
        public List<Connection.CommunicationPort> CommunicationPorts
        {
            get
            {
                return this.GetValue<List<Connection.CommunicationPort>>( global::DeviceStrings.Get( 26683 ) );
            }

            set
            {
                this.SetValue( value, global::DeviceStrings.Get( 26694 ) );
            }
        }

        /// <summary>
        /// Lets callers that edit the port list in place raise the change notification for
        /// CommunicationPorts, since such edits never pass through the setter.
        /// </summary>
        public void CommunicationPortsUpdated()
        {
            this.FirePropertyChanged( () => CommunicationPorts );
        }

        IList<Connection.ICommunicationPort> IConnectableDevice.CommunicationPorts
        {
            get
            {
                // Returns a new list copy, so adding or removing through the interface view leaves
                // CommunicationPorts unchanged.
                return new List<Connection.ICommunicationPort>( CommunicationPorts );
            }
        }
    }
}
