/*
 * Mirrors selection changes made in the workspace designer onto the workspace selection service,
 * translating each designer item into the portal object it owns. The service comes from the MEF
 * import or from the internal constructor. The handler is hooked to SelectionChanged only while
 * the behavior is attached.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Selection;
using TelriRa.AutomationPortal.Workspace.Private.Controls;
using TelriRa.CommonSystemServices.Assertion;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Microsoft.Practices.Prism;
using System.Windows;
using System;
using System.Linq;

namespace TelriRa.AutomationPortal.Workspace.Private.Behaviors
{
    /// <summary>
    /// Synchronize the selection in the workspace designer to the workspace selection service.
    /// </summary>
    internal class SynchronizeWorkSpaceSelectionServiceBehavior : Behavior<WorkspaceDesigner>
    {
        [Import]
        private IWorkSpaceSelectionService selectionService;

        public SynchronizeWorkSpaceSelectionServiceBehavior() { }

        internal SynchronizeWorkSpaceSelectionServiceBehavior(IWorkSpaceSelectionService selectionService)
        {
            Assert.IsNotNull(selectionService, nameof(selectionService));

            this.selectionService = selectionService;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectionChanged += new SelectionChangedEventHandler(this.SelectionChanged);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.SelectionChanged -= new SelectionChangedEventHandler(this.SelectionChanged);
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IWorkSpaceSelectionService selectionService = this.selectionService;
            
            // The null check on the service happens on each change, not when the behavior is
            // attached.
            string msg = $"{nameof(selectionService)} == null";

            Assert.IsNotNull(selectionService, msg);

            // Removals are sent before additions, so the service sees old items leave before new
            // ones join. In both loops, OfType skips items that do not implement
            // IPortalObjectOwner.
            if (e.RemovedItems.Count > 0)
            {
                foreach (IPortalObjectOwner removed in e.RemovedItems.OfType<IPortalObjectOwner>())
                {
                    this.selectionService.RemoveFromSelection(removed.PortalObject);
                }
            }

            if (e.AddedItems.Count <= 0)
            {
                return;
            }

            foreach (IPortalObjectOwner added in e.AddedItems.OfType<IPortalObjectOwner>())
            {
                this.selectionService.AddToSelection(added.PortalObject);
            }
        } // SelectionChanged(...)
    }
}
