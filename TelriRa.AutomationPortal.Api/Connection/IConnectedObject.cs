/*
 * Contract for one end of a connection: an id, a portal object, a port name and a connector type.
 */
using System;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Connection
{
    public interface IConnectedObject
    {
        Guid Id { get; }

        IPortalObject PortalObject { get; set; }

        string PortName { get; }

        string ConnectorType { get; set; }
    }
}
