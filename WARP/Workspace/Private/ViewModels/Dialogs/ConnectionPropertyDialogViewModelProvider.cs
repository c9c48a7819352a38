/*
 * Declares a factory for the connection property dialog view model and a string key naming that
 * popup.
 */
namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels.Dialogs
{
    internal interface IConnectionPropertyDialogViewModelProvider
    {
        ConnectionPropertyDialogViewModel Provide();
    }

    internal static class WorkSpacePopupNames
    {
        public const string ConnectionPropertyDialogViewModel = "ConnectionPropertyDialogViewModel";
    }
}
