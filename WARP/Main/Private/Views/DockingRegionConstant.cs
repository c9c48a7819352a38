/*
 * Holds the names of the docking region and the main region as string constants.
 */
namespace TelriRa.AutomationPortal.Main.Private.Views
{
    internal static class DockingRegionConstant
    {
        public const string DockingRegion = "DockingRegion";
        public const string MainRegion = "MainRegion";
    }
}
