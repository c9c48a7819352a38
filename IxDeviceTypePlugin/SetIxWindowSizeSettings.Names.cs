namespace TelriRa.IxDeviceTypePlugin
{
    internal partial class SetIxWindowSizeSettings
    {
        /// <summary>
        /// iX Developer's window settings, under the roaming application data folder.
        /// </summary>
        private const string SettingsFileName = "iXDeveloper.WindowSettings.xml";

        /// <summary>
        /// Child of the root element that carries the bounds attribute.
        /// </summary>
        private const string PortalSettingsElement = "PortalSettings";

        /// <summary>
        /// The attribute holding the main window's bounds as "left,top,right,bottom".
        /// </summary>
        private const string AppSettingsKey = "MainWindowBounds";

        /// <summary>
        /// Same order as the MainWindowBounds value: left, top, right, bottom.
        /// </summary>
        private const string WindowSizeValueTemplate = "{0},{1},{2},{3}";
    }
}
