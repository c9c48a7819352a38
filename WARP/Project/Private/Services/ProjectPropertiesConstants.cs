/*
 * Holds one prefix string for project property names.
 */
namespace TelriRa.AutomationPortal.Project.Private.Services
{
    internal static class ProjectPropertiesConstants
    {
        public const string Prefix = "WARP_";
    }
}
