namespace TelriRa.CoDeSysDeviceTypePlugin.ExternalTool
{
    using TelriRa.AutomationPortal.Api.UserSettings;

    /// <summary>
    /// Provider for external tool settings.
    /// </summary>
    public interface ICoDeSysExternalToolSettingsProvider : IExternalToolSettingsProvider
    {
        /// <summary>
        /// Gets or sets the profile name
        /// </summary>
        string Profile { get; set; }
    }
}
