/*
 * Builds context menu item view models for a portal object and a menu target, with a flag for
 * saving before execution; the result is marked not null, so no items means an empty sequence.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Menu;
using TelriRa.AutomationPortal.Workspace.Private.ViewModels;
using JetBrains.Annotations;
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Workspace.Private.Services
{
   internal interface IContextMenuItemService
   {      
      [NotNull]
      IEnumerable<ContextMenuItemViewModel> CreateContextMenuItemViewModels(IPortalObject portalObject, 
         MenuItemTarget supportedMenuItemTarget, bool saveBeforeExecute);
   }
}
