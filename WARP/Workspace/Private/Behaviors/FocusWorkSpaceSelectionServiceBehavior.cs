/*
 * Pushes the list box's current selection into the workspace selection service whenever the list
 * box, or any element inside it, gets keyboard focus. The service then follows whichever list the
 * user is working in. The handler is subscribed on attach and unsubscribed on detach.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Selection;
using TelriRa.CommonSystemServices.Assertion;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace TelriRa.AutomationPortal.Workspace.Private.Behaviors
{
    /// <summary>
    /// Make the workspace selection service listen to when the workspace list box receives focus.
    /// </summary>
    internal class FocusWorkSpaceSelectionServiceBehavior : Behavior<ListBox>
    {
        [Import]
        private IWorkSpaceSelectionService selectionService;

        public FocusWorkSpaceSelectionServiceBehavior()
        {
        }

        /// <summary>
        /// Lets the service be supplied directly instead of through the MEF import, after checking
        /// it against null.
        /// </summary>
        internal FocusWorkSpaceSelectionServiceBehavior(IWorkSpaceSelectionService selectionService)
        {
            Assert.IsNotNull(selectionService, nameof(selectionService));

            this.selectionService = selectionService;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.GotFocus += new RoutedEventHandler(this.OnFocus);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.GotFocus -= new RoutedEventHandler(this.OnFocus);
        }

        private void OnFocus(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no item is selected or the item does not implement
            // IPortalObjectOwner; only the owned PortalObject is passed on.
            if (AssociatedObject.SelectedItem is IPortalObjectOwner selected &&
                !(selected is null))
            {
                selectionService.UpdateSelection(selected.PortalObject);
            }
        }
    }
}
