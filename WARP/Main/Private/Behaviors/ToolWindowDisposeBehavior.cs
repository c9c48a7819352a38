/*
 * Disposes a tool window's content when the user closes that window on the docking site. On
 * attach, the behavior subscribes to the site's WindowClosed event, and on detach it unsubscribes.
 * For each close whose content implements IDisposable, the content is removed from whichever Prism
 * region holds it and is then disposed. The region manager arrives through a MEF field import, so
 * the behavior must be composed before any window closes.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Interactivity;

using ActiproSoftware.Windows.Controls.Docking;
using Microsoft.Practices.Prism.Regions;

namespace TelriRa.AutomationPortal.Main.Private.Behaviors
{
    internal class ToolWindowDisposeBehavior : Behavior<DockSite>
    {
        [Import] private IRegionManager mRegionManager;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.WindowClosed += DockSiteWindowClosed;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribing here stops the dock site's event from holding a reference to a
            // behavior that is no longer attached.
            AssociatedObject.WindowClosed -= DockSiteWindowClosed;
        }

        private void DockSiteWindowClosed(object sender, DockingWindowEventArgs e)
        {
            if (e.Window.Content is IDisposable disposableContent)
            {
                // FirstOrDefault returns null when no region lists the view. In that case the
                // content is still disposed but nothing is removed.
                var region = mRegionManager.Regions.FirstOrDefault(r => r.Views.Contains(disposableContent));

                // The view is removed before it is disposed, so no region keeps a disposed view in
                // its Views collection.
                region?.Remove(disposableContent);
                disposableContent.Dispose();
            }
        }
    }
}
