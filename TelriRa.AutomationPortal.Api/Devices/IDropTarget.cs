/*
 * Checks and handles dropped sources, and checks whether an object is a valid drop target.
 */
namespace TelriRa.AutomationPortal.Api.Devices
{
    public interface IDropTarget
    {
        bool CanHandleDroppedSource(object source);

        void HandleDroppedSource(object source);

        bool IsValidDropTargetForObject(object obj);
    }
}
