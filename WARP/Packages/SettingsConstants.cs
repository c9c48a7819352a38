namespace TelriRa.AutomationPortal.Packages
{
    /// <summary>
    /// User settings read by the package and store services.
    /// </summary>
    internal static class SettingsConstants
    {
        /// <summary>
        /// The value matches the constant's name. Changing the value changes which user setting is
        /// looked up.
        /// </summary>
        public const string HomePage = "HomePage";
    }

    internal static class UserSettingNames
    {
        /// <summary>The release day of the first version that supports package extensions; older store packages are not offered.</summary>
        public const string ReleaseDayOfLatestVersionSupportingPackageExtensions = "ReleaseDayOfLatestVersionSupportingPackageExtensions";
    }
}
