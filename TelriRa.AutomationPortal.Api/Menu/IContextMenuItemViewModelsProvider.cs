/*
 * Supplies context menu item view models for portal objects, with Supports telling whether it
 * handles a given object.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Workspace.Private.ViewModels;

namespace TelriRa.AutomationPortal.Api.Menu
{
    public interface IContextMenuItemViewModelsProvider
    {
        bool Supports(IPortalObject portalObject);

        IEnumerable<ContextMenuItemViewModel> Provide(IPortalObject portalObject);
    }
}
