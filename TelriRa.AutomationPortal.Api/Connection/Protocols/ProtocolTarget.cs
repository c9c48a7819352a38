using System;
using TelriRa.AutomationPortal.Api.Data;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Api.Connection.Protocols
{
    /// <summary>
    /// Information about a protocol target
    /// </summary>
    [Serializable]
    public class ProtocolTarget : IProtocolTarget
    {
    }
}
