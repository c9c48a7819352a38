namespace TelriRa.AutomationPortal.Builder.Private
{
    /// <summary>
    /// Log texts and the restore-point reason of the builder commands.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Joined with spaces into start log lines such as "Builder Start Regenerate". Regenerate
        /// is also the restore-point reason of a rebuild.
        /// </summary>
        public const string Builder = "Builder";
        public const string Start = "Start";
        public const string Regenerate = "Regenerate";
        public const string Retrieve = "Retrieve";

        /// <summary>User setting that remembers the answer to the regenerate question.</summary>
        public const string RegenerateRememberChoice = "RegenerateRememberChoice";
    }

    /// <summary>
    /// User settings that remember answers of the builder commands.
    /// </summary>
    internal static class MessageKeys
    {
        public const string General_RegenWhatForName = "General_RegenWhatForName";
    }

    internal static class ApplicationConstants
    {
        /// <summary>
        /// Key under which the answer to the deploy overwrite question is stored.
        /// </summary>
        public const string OverwriteFilesLocal = "OverwriteFilesLocal";
    }

    internal static class BuildServiceStrings
    {
        /// <summary>
        /// Used both as the log entry and as the message title.
        /// </summary>
        public const string GeneralBuildExceptionTitle = "Build Error";
        public const string BuildPartExceptionTitle = "Deploy Error";
    }
}
