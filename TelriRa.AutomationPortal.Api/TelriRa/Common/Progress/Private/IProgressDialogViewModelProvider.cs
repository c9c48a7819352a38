/*
 * Builds a progress dialog view model from given progress information.
 */
namespace TelriRa.Common.Progress.Private
{
    using AutomationPortal.Api.Progress;

    internal interface IProgressDialogViewModelProvider
    {
        ProgressDialogViewModel Provide(ProgressInformation progressInformation);
    }
}
