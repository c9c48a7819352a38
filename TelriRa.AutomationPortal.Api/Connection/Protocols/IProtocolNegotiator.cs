using System;
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Connection.Protocols
{
    /// <summary>
    /// Finds the protocol that two connected ports have in common, one as master and the other as slave.
    /// </summary>
    public interface IProtocolNegotiator
    {
        /// <summary>
        /// Returns null when an end is missing or no shared protocol exists. A null target list
        /// disables target filtering.
        /// </summary>
        IProtocol GetProtocol(IConnectedObject source, IConnectedObject destination, IEnumerable<Type> supportedProtocolTargets = null);

        IProtocol GetProtocol(string sourcePortName, IConnectablePortalObject sourcePortalObject, string destinationPortName, IConnectablePortalObject destinationPortalObject, IEnumerable<Type> supportedProtocolTargets = null);
    }
}
