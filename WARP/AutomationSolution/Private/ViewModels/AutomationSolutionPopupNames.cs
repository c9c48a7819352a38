/*
 * Holds one popup-name constant whose value equals its own identifier.
 */
namespace TelriRa.AutomationPortal.AutomationSolution.Private.ViewModels
{
   internal static class AutomationSolutionPopupNames
   {
      public const string SolutionDialogViewModel = "SolutionDialogViewModel";
   }
}
