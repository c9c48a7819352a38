namespace TelriRa.Common.Progress
{
    using System.Resources;

    /// <summary>
    /// The texts of the progress dialog (StringResources.resx beside this file).
    /// </summary>
    internal static class StringResources
    {
        private static readonly ResourceManager resourceManager =
            new ResourceManager("TelriRa.Common.Progress.StringResources", typeof(StringResources).Assembly);

        /// <summary>
        /// Gets the key under which the progress dialog is shown, also used as its title.
        /// </summary>
        internal static string ProgressDialog_Title => resourceManager.GetString(nameof(ProgressDialog_Title));

        /// <summary>
        /// Gets the message category under which the error of a failed progress is reported.
        /// </summary>
        internal static string ProgressDialog_RaiseComplete => resourceManager.GetString(nameof(ProgressDialog_RaiseComplete));
    }
}
