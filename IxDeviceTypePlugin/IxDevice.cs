using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.IxDeviceTypePlugin.Api;
using System;
using System.Collections.Generic;
using System.Windows;

namespace TelriRa.IxDeviceTypePlugin
{
    /// <summary>
    /// Represents an IX device.
    /// </summary>
    [Serializable]
    public class IxDevice : HmiDevice, IIxDevice
    {
        #region IIxDevice Members

        /// <summary>
        /// Gets or sets the resolution.
        /// </summary>
        /// <value>
        /// The resolution.
        /// </value>
        public Size Resolution { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is resolution editable.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is resolution editable; otherwise, <c>false</c>.
        /// </value>
        public bool IsResolutionEditable { get; set; }

        /// <summary>
        /// Gets or sets the platform.
        /// </summary>
        /// <value>
        /// The platform.
        /// </value>
        public IxPlatformType Platform { get; set; }

        /// <summary>
        /// Gets or sets the name of the panel.
        /// </summary>
        /// <value>
        /// The name of the panel.
        /// </value>
        public string PanelName { get; set; }

        /// <summary>
        /// Gets or sets the minimum version of IX that is currently supported
        /// </summary>
        /// <value>
        /// The minimum supported IX version.
        /// </value>
        public string IxMinimumVersion { get; set; }
        #endregion

        #region IConnectableDevice Members

        /// <summary>
        /// Builds a new list from CommunicationPorts on every access, so callers of the interface
        /// get a snapshot: adding or removing entries changes only the copy, never the device's own
        /// collection. Each read allocates, and the List constructor throws ArgumentNullException
        /// if CommunicationPorts is null.
        /// </summary>
        IList<ICommunicationPort> IConnectableDevice.CommunicationPorts =>
            new List<ICommunicationPort>(CommunicationPorts);

        #endregion
    }
}
