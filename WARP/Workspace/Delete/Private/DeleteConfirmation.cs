/*
 * Name and image URI describing an object to delete; both settable.
 */
namespace TelriRa.AutomationPortal.Workspace.Delete.Private
{
    class DeleteConfirmation : IDeleteConfirmationInformation
    {
        public string Name { get; set; }

        public string ImageUri { get; set; }
    }
}
