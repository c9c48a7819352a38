/*
 * Declares a workspace item exposing its connector view models as an enumerable.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Connection;

namespace TelriRa.AutomationPortal.Api.Workspace
{
    public interface IConnectableWorkspaceItem
    {
        IEnumerable<IConnectorViewModel> Connectors { get; }
    }
}
