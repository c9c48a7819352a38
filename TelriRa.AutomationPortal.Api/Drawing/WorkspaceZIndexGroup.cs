/*
 * Drawing groups for workspace objects, numbered upward one by one from Shape = 0 to Designer = 7.
 */
namespace TelriRa.AutomationPortal.Api.Drawing
{
    public enum WorkspaceZIndexGroup
    {
        Shape = 0,
        Normal,
        Connector,
        Second,
        Middle,
        Device,
        Connection,
        Designer
    }
}
