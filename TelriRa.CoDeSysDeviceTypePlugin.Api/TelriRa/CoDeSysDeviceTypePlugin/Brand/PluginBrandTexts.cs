using TelriRa.CoDeSysDeviceTypePlugin.Api;

namespace TelriRa.CoDeSysDeviceTypePlugin.Brand
{
    /// <summary>
    /// The texts that name the CODESYS brand.
    /// </summary>
    public static class PluginBrandTexts
    {
        public const string CoDeSysProductName = "CODESYS";
        public const string CoDeSysOpenExternalToolExceptionMessage = "CODESYS could not be opened.";
        /// <summary>
        /// {0} and {1} are string.Format placeholders, so callers must pass two arguments in that
        /// order.
        /// </summary>
        public const string CoDeSysProjectBuilderLoggingText = "CODESYS project '{0}' generated for '{1}'.";
        public const string CoDeSysProjectExtension = ".project";
        public const string CoDeSysProjectFiles = "CODESYS project files";
        public const string DefaultCoDeSysProjectName = "CODESYS.project";
    }

    /// <summary>
    /// The images of the CODESYS brand.
    /// </summary>
    public static class PluginImages
    {
        /// <summary>
        /// A WPF pack URI: the image must be built as a Resource of this assembly under
        /// Brand/Images.
        /// </summary>
        public const string CoDeSys_Icon_Image = "pack://application:,,,/TelriRa.CoDeSysDeviceTypePlugin.Api;component/Brand/Images/CoDeSys_16x16.png";
    }

    /// <summary>
    /// The user-setting keys of CODESYS: one for the path and one for the profile.
    /// </summary>
    public static class UserSettings
    {
        /// <summary>
        /// These constants take their values from CoDeSysExternalTool, so the stored setting keys
        /// change whenever those names change.
        /// </summary>
        public const string CoDeSysPathProperty = CoDeSysExternalTool.CoDeSysPathPropertyName;
        public const string LastCodesysProfileNameProperty = CoDeSysExternalTool.ProfilePropertyName;
    }
}
