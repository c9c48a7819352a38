/*
 * Holds the locator key for the SelectSolutionSlaveTargetViewModel, equal to its identifier.
 */
namespace TelriRa.AutomationPortal.Solutions.Private.ViewModels
{
    internal static class ViewModelLocatorConstants
    {
        public const string SelectSolutionSlaveTargetViewModel = "SelectSolutionSlaveTargetViewModel";
    }
}
