/*
 * Holds, as compile-time constants, the product names, the default iX and CODESYS project names,
 * the iX project file extension and the catalog image that the plug-in uses.
 */
namespace TelriRa.SoftControlDeviceTypePlugin.Brand
{
    /// <summary>
    /// The branded texts of the SoftControl and SoftMotion plug-in.
    /// </summary>
    internal static class PluginBrandTexts
    {
        public const string DefaultSoftControlName = "SoftControl";
        public const string DefaultSoftMotionName = "SoftMotion";
        public const string DefaultIxProjectName = "iX.neo";
        public const string DefaultCoDeSysProjectName = "CODESYS.project";
        public const string IxProjectFileExtension = ".neo";
        /// <summary>
        /// A WPF pack URI, so the image is read from the resources of the
        /// SoftControlDeviceTypePlugin assembly.
        /// </summary>
        public const string CatalogProductImage48 = "pack://application:,,,/SoftControlDeviceTypePlugin;component/Images/CatalogProductImage48.png";
    }
}
