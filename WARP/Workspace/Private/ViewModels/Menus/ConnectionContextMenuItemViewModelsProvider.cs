/*
 * Supplies context menu items for a connection. The items are those the context menu item service
 * builds for the portal object at the first end, followed by those for the second end. Supports
 * accepts only objects that implement IConnectionObject.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Menu;
using TelriRa.AutomationPortal.Workspace.Private.Services;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels.Menus
{
    [Export(typeof(IContextMenuItemViewModelsProvider))]
    internal class ConnectionContextMenuItemViewModelsProvider : IContextMenuItemViewModelsProvider
    {
        private readonly IContextMenuItemService contextMenuItemService;

        [ImportingConstructor]
        public ConnectionContextMenuItemViewModelsProvider(IContextMenuItemService contextMenuItemService)
        {
            this.contextMenuItemService = contextMenuItemService;
        }

        public bool Supports(IPortalObject portalObject)
        {
            return portalObject is IConnectionObject;
        }

        public IEnumerable<ContextMenuItemViewModel> Provide(IPortalObject portalObject)
        {
            // Provide relies on Supports having returned true. For a non-connection object this
            // cast throws InvalidCastException.
            var connectionObject = (IConnectionObject)portalObject;
            // Both calls use the PortalObject target and pass false, whereas the device provider
            // uses Device and true. Concat keeps the first end's items before the second's and
            // removes no duplicates.
            return contextMenuItemService.CreateContextMenuItemViewModels(connectionObject.First.PortalObject, MenuItemTarget.PortalObject, false)
                .Concat(contextMenuItemService.CreateContextMenuItemViewModels(connectionObject.Second.PortalObject, MenuItemTarget.PortalObject, false));
        }
    }
}
