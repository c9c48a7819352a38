/*
 * Holds view model locator keys for the main toolbar and store view models, each equal to its
 * identifier.
 */
namespace TelriRa.AutomationPortal.MainToolbar.Private.ViewModels
{
    internal static class ViewModelLocatorConstants
    {
        public const string MainToolBarViewModel = "MainToolBarViewModel";
        public const string StoreViewModel = "StoreViewModel";
    }
}
