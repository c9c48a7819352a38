using System.Configuration;

namespace TelriRa.AutomationPortal.Properties
{
    /// <summary>
    /// WARP's application settings (app.config, section TelriRa.AutomationPortal.Properties.Settings).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns a thread-safe wrapper, and all code shares this one Default. Every
        /// setting here is application-scoped with no setter, so values change only through
        /// app.config and otherwise fall back to their DefaultSettingValue.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>The plug-in folder, relative to WARP.exe; the portal loads every plug-in assembly in it.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("Plugins")]
        public string PluginFolder => (string)this[nameof(PluginFolder)];

        /// <summary>Overrides where device resources are found; empty for the common application data folder.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string WarpDevicesFolder => (string)this[nameof(WarpDevicesFolder)];

        /// <summary>The store's integration layer (packages list and downloads); the local store server (stubs/Store.Server) on port 5081.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:5081/")]
        public string SmartStoreIntegrationLayerBaseUrl => (string)this[nameof(SmartStoreIntegrationLayerBaseUrl)];

        /// <summary>The store page the portal's store browser opens first; the local store server's packages list.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:5081/dsdownload/packages/")]
        public string SmartStoreHomePageUrl => (string)this[nameof(SmartStoreHomePageUrl)];
    }
}
