namespace TelriRa.AutomationPortal.MainToolbar
{
    /// <summary>The user settings that the main toolbar reads.</summary>
    internal static class CommonUserSettingsKeys
    {
        /// <summary>The URL of the news shown on the start page.</summary>
        public const string NewsUrl = "NewsUrl";

        /// <summary>The user settings section of these keys.</summary>
        public static class Section
        {
            /// <summary>
            /// The section that NewsUrl is read under; the two strings together name the setting.
            /// </summary>
            public const string Path = "Common";
        }
    }
}
