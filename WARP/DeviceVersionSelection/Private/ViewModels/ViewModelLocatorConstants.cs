/*
 * Holds the view model locator key for device version selection, equal to its identifier.
 */
namespace TelriRa.AutomationPortal.DeviceVersionSelection.Private.ViewModels
{
    internal static class ViewModelLocatorConstants
    {
        public const string DeviceVersionSelectionViewModel = "DeviceVersionSelectionViewModel";
    }
}
