/*
 * Lists the two workspace display modes, normal and detailed.
 */
namespace TelriRa.AutomationPortal.Workspace
{
    public enum DisplayMode
    {
        Normal,
        Detailed
    }
}
