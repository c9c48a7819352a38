/*
 * Supplies context menu items for every portal object that is not a connection, leaving the work
 * to the context menu item service with the Device target. Supports is the exact negation of the
 * connection provider's test, so each object, null included, is accepted by exactly one of the
 * two.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Menu;
using TelriRa.AutomationPortal.Workspace.Private.Services;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels.Menus
{
    [Export(typeof(IContextMenuItemViewModelsProvider))]
    internal class DeviceContextMenuItemViewModelsProvider : IContextMenuItemViewModelsProvider
    {
        private readonly IContextMenuItemService contextMenuItemService;

        [ImportingConstructor]
        public DeviceContextMenuItemViewModelsProvider(IContextMenuItemService contextMenuItemService)
        {
            this.contextMenuItemService = contextMenuItemService;
        }

        public bool Supports(IPortalObject portalObject)
        {
            return !(portalObject is IConnectionObject);
        }

        public IEnumerable<ContextMenuItemViewModel> Provide(IPortalObject portalObject)
        {
            // Passes true as the last flag, where the connection provider passes false for each
            // end.
            return contextMenuItemService.CreateContextMenuItemViewModels(portalObject, MenuItemTarget.Device, true);
        }
    }
}
