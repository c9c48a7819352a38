/*
 * Provides a ribbon button whose checked state follows whether a docking window with a matching
 * title is open, and a Prism module that puts the main toolbar view into the application toolbar
 * region. During EndInit the button fetches the dock site service from the global service locator
 * and subscribes to its window opened and closed events. Each event then checks or unchecks the
 * button.
 */
using System.Windows;
using System.Windows.Markup;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using TelriRa.AutomationPortal.Main;
using TelriRa.AutomationPortal.MainToolbar.Private.Views;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace TelriRa.AutomationPortal.MainToolbar
{
    public class ToolWindowToggleButton : Button
    {
        public override void EndInit()
        {
            IServiceLocator mainWindow = ServiceLocator.Current;

            // If the locator or the service is missing, the button never subscribes, and its
            // checked state no longer follows any window.
            if (mainWindow != null)
            {
                IDockSiteService dockSiteService = mainWindow.GetInstance<IDockSiteService>();

                if (dockSiteService != null)
                {
                    dockSiteService.WindowOpened += DockSiteServiceOnWindowOpened;
                    dockSiteService.WindowClosed += DockSiteServiceOnWindowClosed;
                }
            }

            base.EndInit();

        }

        private void DockSiteServiceOnWindowClosed(object sender, DockingWindowEventArgs e)
        {


            // The window is matched by exact equality between its title and this button's Label,
            // so a title that differs in any way is ignored.
            if (e.Window.Title == this.Label)
            {
                IsChecked = false;
            }

        }

        private void DockSiteServiceOnWindowOpened(object sender, DockingWindowEventArgs e)
        {
            if (e.Window.Title == this.Label)
            {
                IsChecked = true;
            }


        }
    }



    [ModuleExport(typeof(ToolbarModule))]
    internal class ToolbarModule : IModule
    {
        private readonly IRegionManager m_RegionManager;

        [System.ComponentModel.Composition.ImportingConstructor]
        public ToolbarModule(IRegionManager regionManager)
        {
            this.m_RegionManager = regionManager;
        }

        public void Initialize()
        {
            // This registers the view for the toolbar region, and Prism adds it when that region
            // is created.
            m_RegionManager.RegisterViewWithRegion(RegionNames.ApplicationToolBarRegion, typeof(MainToolBarView));

        }
    }
}
