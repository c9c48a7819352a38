/*
 * Locator key for the progress dialog view model; nameof yields its text.
 */
namespace TelriRa.Common.Progress.Private
{
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal static class ViewModelLocatorConstants
    {
        public const string ProgressDialogViewModel = nameof(ProgressDialogViewModel);
    }
}
