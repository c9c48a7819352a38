/*
 * Declares a provider returning a connector view model for a portal object, a name and a type.
 */
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    public interface IFullyCreatedConnectorViewModelProvider
    {
        IConnectorViewModel Provide(IPortalObject portalObject, string name, string type);
    }
}
