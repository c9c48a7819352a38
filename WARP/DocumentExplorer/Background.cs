namespace TelriRa.AutomationPortal.DocumentExplorer
{
    /// <summary>Ids of the background jobs' log entries.</summary>
    internal static class Background
    {
        /// <summary>
        /// Ids for log entries written by background work, such as fetching the home page
        /// documents.
        /// </summary>
        internal static class HomePage
        {
            /// <summary>The document web service (home page URL) could not be reached.</summary>
            public const string URL_ERROR_ID = "HomePage.UrlError";
        }
    }
}
