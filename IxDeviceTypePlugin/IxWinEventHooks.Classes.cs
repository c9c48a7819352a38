namespace TelriRa.IxDeviceTypePlugin
{
    public partial class IxWinEventHooks
    {
        /// <summary>
        /// Part of the window class name of iX Developer's licence dialog.
        /// </summary>
        private const string LicenseDialogClass = "LicenseDialog";

        /// <summary>
        /// Part of the title of iX Developer's main window.
        /// </summary>
        private const string MainWindowClass = "iX Developer";
    }
}
