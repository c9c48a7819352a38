/*
 * Region names kept as constants, each string equal to its field name.
 */
namespace TelriRa.AutomationPortal
{
    public static class RegionConstants
    {
        public const string ToolBarRegion = "ToolBarRegion";
        public const string MainRegion = "MainRegion";
    }
}
