using System;
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Data;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Api.Connection.Protocols
{
    /// <summary>
    /// Class representing a protocol
    /// </summary>
    [Serializable]
    public class Protocol : IProtocol
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Protocol"/> class.
        /// </summary>
        public Protocol()
        {
            // Only ProtocolTargets starts as an empty list. CoDeSysDeviceInfos stays null until it
            // is set, so callers must handle null.
            ProtocolTargets = new List<ProtocolTarget>();
        }
        
        /// <inheritdoc cref="IProtocol.Name"/>
        public string Name { get; set; }

        /// <inheritdoc cref="IProtocol.MasterSlaveMode"/>
        public MasterSlaveMode MasterSlaveMode { get; set; }

        /// <summary>
        /// Gets or sets the protocol targets.
        /// </summary>
        /// <value>
        /// The protocol targets.
        /// </value>
        public List<ProtocolTarget> ProtocolTargets { get; set; }

        /// <summary>
        /// Gets or sets the code sys device information for this Protocol.
        /// </summary>
        /// <value>
        /// The code sys device information.
        /// </value>
        public List<CoDeSysDeviceInfo> CoDeSysDeviceInfos { get; set; }

        /// <summary>
        /// Specifies if a protocol uses station numbers to create serial ports.
        /// </summary>
        public bool UsesStationNumber { get; set; }

        /// <inheritDoc /> 
        IEnumerable<IProtocolTarget> IProtocol.ProtocolTargets
        {
            // The same list is exposed through the interface by covariance. A list assigned later
            // through the setter is seen by the interface too.
            get { return ProtocolTargets; }
        }
    }
}
