/*
 * Names the progress dialog popup; nameof makes the value equal the constant's name.
 */
namespace TelriRa.Common.Progress.Private
{
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal static class ProgressPopupNames
    {
        internal const string ProgressDialogViewModel = nameof(ProgressDialogViewModel);
    }
}
