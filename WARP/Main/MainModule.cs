/*
 * Puts the application's views into their Prism regions when the module loads. MEF exports the
 * module, and its importing constructor receives the region manager. Prism then calls Initialize,
 * which places the main view in the windows region and twelve tool-window views in the docking
 * windows region. RegisterViewWithRegion uses view discovery: each registered type is created and
 * added when its named region is populated, so the views need not exist before the shell builds
 * its regions.
 */
using System.ComponentModel.Composition;

using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Regions;

using TelriRa.AutomationPortal.Main.Private.Views;
using TelriRa.AutomationPortal.Bom.Views;
using TelriRa.AutomationPortal.Main.Private.Views.DockingWindows;
using TelriRa.AutomationPortal.DocumentExplorer.Views;
using TelriRa.AutomationPortal.Test;
using TelriRa.AutomationPortal.Variables.Views;

namespace TelriRa.AutomationPortal.Main
{
    [ModuleExport(typeof(MainModule))]
    internal class MainModule : IModule
    {
        private readonly IRegionManager mRegionManager;

        [ImportingConstructor]
        public MainModule(IRegionManager regionManager)
        {
            mRegionManager = regionManager;
        }

        public void Initialize()
        {
            // The main view goes to its own region, separate from the docking region that receives
            // the tool windows.
            mRegionManager.RegisterViewWithRegion(Regions.WindowsRegion, typeof(MainView));

            // Each of the following types is added to the same docking region. To make a new tool
            // window appear in the docking site, register its view type here the same way.
            mRegionManager.RegisterViewWithRegion(Regions.DockingWindowsRegion, typeof(ProjectExplorerToolWindow));
            mRegionManager.RegisterViewWithRegion(Regions.DockingWindowsRegion, typeof(PropertyGridToolWindow));
            mRegionManager.RegisterViewWithRegion(Regions.DockingWindowsRegion, typeof(WorkspaceWindow));
            mRegionManager.RegisterViewWithRegion(Regions.DockingWindowsRegion, typeof(ProductCatalogToolWindow));
            mRegionManager.RegisterViewWithRegion(Regions.DockingWindowsRegion, typeof(ScanNetworkToolWindow));
            mRegionManager.RegisterViewWithRegion(Regions.DockingWindowsRegion, typeof(MessagesToolWindow));
            mRegionManager.RegisterViewWithRegion(Regions.DockingWindowsRegion, typeof(VariablesEditorWindow));
            mRegionManager.RegisterViewWithRegion(Regions.DockingWindowsRegion, typeof(TestToolWindow));
            mRegionManager.RegisterViewWithRegion(Regions.DockingWindowsRegion, typeof(BomWindow));
            mRegionManager.RegisterViewWithRegion(Regions.DockingWindowsRegion, typeof(RestorePointsToolWindow));
            mRegionManager.RegisterViewWithRegion(Regions.DockingWindowsRegion, typeof(DocumentExplorerWindow));
            mRegionManager.RegisterViewWithRegion(Regions.DockingWindowsRegion, typeof(DeviceEditorToolWindow));
        }
    }
}
