using System.Configuration;

namespace TelriRa.IxDeviceTypePlugin.Properties
{
    /// <summary>
    /// The plug-in's settings: the iX project's settings file, which a script does not import over an existing one.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance so the settings can be read from several threads.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Application-scoped, so it is read-only at run time; the value comes from the config file
        /// or this default.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("ProjectSettings.hmi")]
        public string SettingName => (string)this["SettingName"];
    }
}
