/*
 * Declares a dialog view model deriving from DialogViewModelBase, with only an empty constructor
 * and no state of its own.
 */
using TelriRa.Common.Mvvm;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.AutomationSolution.Private.ViewModels
{
    class SolutionDialogViewModel : DialogViewModelBase
    {
        #region Ctor

        public SolutionDialogViewModel()
        {
        }

        #endregion
    }
}
