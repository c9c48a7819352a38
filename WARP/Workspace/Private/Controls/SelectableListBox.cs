/*
 * Clears the list box's selection when the workspace selection service reports a change that no
 * longer includes the selected item's portal object. The constructor resolves the service and
 * subscribes, and the handler compares ids.
 */
#region Using Directives

using System;
using System.Windows.Controls;
using TelriRa.AutomationPortal.Api.Selection;
using Microsoft.Practices.ServiceLocation;

#endregion

namespace TelriRa.AutomationPortal.Workspace.Private.Controls
{
    /// <summary>
    /// A ListBox with focus.
    /// </summary>
    public class SelectableListBox : ListBox
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SelectableListBox()
        {
            // ServiceLocator.Current must be configured before any instance is created, because
            // the service is resolved here.
            ServiceLocator.Current.GetInstance<IWorkSpaceSelectionService>().SelectionChanged += OnSolutionSelectedChanged;
        }

        private void OnSolutionSelectedChanged(object sender, EventArgs e)
        {
            // With nothing selected there is nothing to reconcile.
            if (SelectedItem == null)
            {
                return;
            }

            // The handler relies on the event being raised with the service itself as sender.
            var workspaceSelectionService = ((IWorkSpaceSelectionService)sender);
            // Clears only when no entry in Selections has the Id of the selected item's portal
            // object; the cast assumes every item is a DeviceSolutionViewModel.
            if (System.Linq.Enumerable.All(workspaceSelectionService.Selections, x => x.Id != ((AutomationPortal.Api.AutomationSolution.ViewModels.DeviceSolutionViewModel)SelectedItem).PortalObject.Id))
            {
                SelectedItem = null;
            }            
        }
    }
}
