using System;
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.Connection
{
    /// <summary>
    /// Sorts the connections of a SoftControl device into its HMI and PLC connections.
    /// </summary>
    public interface ISoftControlConnection
    {
        IEnumerable<ConnectionObject> GetHmiConnections(IEnumerable<ConnectionObject> connections);

        IEnumerable<ConnectionObject> GetPlcConnections(IEnumerable<ConnectionObject> connections);

        /// <summary>
        /// The device type this sorter applies to, like IHaveNegotiator.GetSupportedType.
        /// </summary>
        Type GetSupportedType();
    }
}
