using System;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.CoDeSysDeviceTypePlugin.Api;

namespace TelriRa.SoftControlDeviceTypePlugin.Api
{
    /// <summary>The ethernet connection type.</summary>
    public enum SoftControlEthernetConnectionType
    {
        /// <summary>PLC Connection</summary>
        Plc,

        /// <summary>HMI Connection</summary>
        Hmi,

        /// <summary>HMI and PLC Connection</summary>
        Both
    }

    /// <summary>
    /// Represents an ethernet connection to a soft control device.
    /// </summary>
    [Serializable]
    public class SoftControlEthernetConnectionObject : EthernetConnectionObject
    {
        /// <summary>
        /// Assigns no connection type. The value read back is whatever GetValue yields for an unset
        /// entry.
        /// </summary>
        protected SoftControlEthernetConnectionObject() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoftControlEthernetConnectionObject"/> class.
        /// </summary>
        /// <param name="source">
        /// The source of the connection.
        /// </param>
        /// <param name="destination">
        /// The destination of the connection.
        /// </param>
        public SoftControlEthernetConnectionObject(ConnectedObject source, ConnectedObject destination)
             : base(source, destination)
        {
            // New connections default to PLC only. They appear in GetPlcConnections and not in
            // GetHmiConnections until changed to Hmi or Both.
            SoftControlEthernetConnectionType = SoftControlEthernetConnectionType.Plc;
        }

        /// <summary>
        /// Gets or sets the type of the soft control ethernet connection (HMI or PLC or Both)
        /// </summary>
        public SoftControlEthernetConnectionType SoftControlEthernetConnectionType
        {
            // Both is treated as HMI and PLC at once by the SoftControlConnection filters.
            get => GetValue<SoftControlEthernetConnectionType>();
            set => SetValue(value);
        }
    }
}
