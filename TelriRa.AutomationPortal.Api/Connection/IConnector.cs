/*
 * A named, typed connection point with its own id that belongs to a portal object.
 */
using System;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Connection
{
    public interface IConnector
    {
        Guid Id { get; }

        string Name { get; }

        string Type { get; }

        IPortalObject PortalObject { get; }
    }
}
