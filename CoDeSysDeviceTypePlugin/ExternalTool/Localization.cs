using TelriRa.CoDeSysDeviceTypePlugin.Brand;

namespace TelriRa.CoDeSysDeviceTypePlugin.ExternalTool
{
    /// <summary>The image of the CODESYS page of the external-tools settings.</summary>
    internal static class Localization
    {
        /// <summary>
        /// Both constants come from the brand classes, so a branding change needs no edit here.
        /// </summary>
        public const string CoDeSys_16x16 = PluginImages.CoDeSys_Icon_Image;
    }

    /// <summary>The title of the CODESYS page of the external-tools settings.</summary>
    internal static class CoDeSys
    {
        public const string Title = PluginBrandTexts.CoDeSysProductName;
    }
}
