using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Data;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Api.Connection.Protocols
{
    /// <summary>
    /// Represents a protocol and its targets
    /// </summary>
    public interface IProtocol
    {
        /// <summary>
        /// Gets the name of the protocol.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the communication mode that the protocol expects
        /// </summary>
        MasterSlaveMode MasterSlaveMode { get; }

        /// <summary>
        /// Gets the protocol targets of the protocol.
        /// </summary>
        IEnumerable<IProtocolTarget> ProtocolTargets { get; }

        /// <summary>
        /// Gets the code sys device information of the protocol.
        /// </summary>
        List<CoDeSysDeviceInfo> CoDeSysDeviceInfos { get; }
    }
}
