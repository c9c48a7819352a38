/*
 * Holds locator keys for the PropertyGridViewModel and BfiParametersViewModel, each equal to its
 * identifier.
 */
namespace TelriRa.AutomationPortal.PropertyGrid.Private.ViewModels
{
    internal static class ViewModelLocatorConstants
    {
        public const string PropertyGridViewModel = "PropertyGridViewModel";
        public const string BfiParametersViewModel = "BfiParametersViewModel";
    }
}
