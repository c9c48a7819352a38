/*
 * Holds the user-visible texts of the BoX2 plug-in: the default BoX2 and iX project names, the iX
 * project file extension, a context menu caption, and the prompt, error and warnings shown while
 * writing the BoX2 configuration file.
 */
namespace TelriRa.BoX2DeviceTypePlugin.Brand.TelriRa
{
    /// <summary>
    /// The branded texts of the BoX2 plug-in.
    /// </summary>
    internal static class PluginBrandTexts
    {
        public const string DefaultBoX2Name = "BoX2";
        public const string DefaultIxProjectName = "iX.neo";
        public const string IxProjectFileExtension = ".neo";
        public const string GenerateBoX2ConfigFileContextMenuText = "Generate BoX2 configuration file";
        /// <summary>
        /// {0} is a string.Format placeholder filled with the file path; the two warnings below
        /// take a drive the same way.
        /// </summary>
        public const string ErrorCouldNotCreateFile = "The BoX2 configuration file '{0}' could not be created.";
        public const string SelectUsbDeviceText = "Select the USB device to write the BoX2 configuration file to.";
        public const string WarnSystemRootDriveSelected = "'{0}' is the system drive. Write the BoX2 configuration file to your documents folder instead?";
        public const string WarnNotOnRemovableDevice = "'{0}' is not a removable device. Write the BoX2 configuration file there anyway?";
    }
}
