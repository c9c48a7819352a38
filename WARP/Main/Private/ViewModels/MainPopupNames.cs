/*
 * Holds the popup name for the new project dialog view model, equal to its identifier.
 */
namespace TelriRa.AutomationPortal.Main.Private.ViewModels
{
    internal static class MainPopupNames
    {
        public const string NewProjectDialogViewModel = "NewProjectDialogViewModel";
    }
}
