namespace TelriRa.AutomationPortal
{
    /// <summary>
    /// Names of the shell's regions: the toolbar region and the one main region, which the files
    /// name in several ways (<see cref="Main.Regions.WindowsRegion"/>, <see cref="RegionName.Main"/>,
    /// <see cref="Common.Enumerations.FlatRegion.MainWindow"/>).
    /// </summary>
    public static class RegionNames
    {
        /// <summary>
        /// Every main-region alias in these classes is RegionConstants.MainRegion, so a region
        /// registered under one is found by all the others.
        /// </summary>
        public const string ApplicationToolBarRegion = RegionConstants.ToolBarRegion;
        public const string MainContent = RegionConstants.MainRegion;
    }

    public static class RegionName
    {
        public const string Main = RegionConstants.MainRegion;
    }
}

namespace TelriRa.AutomationPortal.Main
{
    public static class Regions
    {
        public const string WindowsRegion = RegionConstants.MainRegion;
        public const string DockingWindowsRegion = Private.Views.DockingRegionConstant.DockingRegion;
    }
}

namespace TelriRa.Common.Enumerations
{
    public static class FlatRegion
    {
        public const string MainWindow = TelriRa.AutomationPortal.RegionConstants.MainRegion;
        /// <summary>
        /// A plain literal, not taken from RegionConstants; VncService adds its document windows to
        /// this region.
        /// </summary>
        public const string BrowserWindow = "BrowserWindowRegion";
    }
}
