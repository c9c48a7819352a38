/*
 * Declares an item's settable position and size, plus whether it may be resized.
 */
namespace TelriRa.AutomationPortal.Workspace
{
    public interface IMovableItem
    {
        double Left { get; set; }
        double Top { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        bool CanResize { get; }
    }
}
