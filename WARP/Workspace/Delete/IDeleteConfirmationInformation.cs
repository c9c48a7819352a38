/*
 * Supplies the name and image URI for confirming a delete.
 */
namespace TelriRa.AutomationPortal.Workspace.Delete
{
    public interface IDeleteConfirmationInformation
    {
        string Name { get; }

        string ImageUri { get; }
    }
}
