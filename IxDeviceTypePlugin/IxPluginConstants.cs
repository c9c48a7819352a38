using TelriRa.AutomationPortal.Api.Target;
using TelriRa.IxDeviceTypePlugin.Api;
using TelriRa.IxDeviceTypePlugin.Brand;

namespace TelriRa.IxDeviceTypePlugin
{
    /// <summary>
    /// The process of iX Developer and the sender of its messages.
    /// </summary>
    internal static class IxPluginConstants
    {
        public const string PluginMessageSenderId = "iX Developer";

        /// <summary>
        /// The process name of iX Developer (NeoIDE.exe).
        /// </summary>
        public const string ProcessName = "NeoIDE";
    }

    /// <summary>
    /// The user settings of the iX settings page; the iX path is the one setting that <see cref="IxExternalTool"/> reads.
    /// </summary>
    internal static class IxSettings
    {
        /// <summary>
        /// Same value as BundleNames.IxPath. Both point at the one user setting that IxExternalTool
        /// reads.
        /// </summary>
        public const string IxDeveloperPath = IxExternalTool.IxPathPropertyName;

        public const string IsDeveloperMode = "IsDeveloperMode";
    }

    /// <summary>
    /// The user setting that holds the iX exe path, as the script object names it.
    /// </summary>
    internal static class BundleNames
    {
        /// <summary>
        /// Must stay equal to IxExternalTool.IxPathPropertyName, or the iX path lookup reads a
        /// different setting.
        /// </summary>
        public const string IxPath = IxExternalTool.IxPathPropertyName;
    }

    /// <summary>
    /// The external-tool argument with which the starter asks for the iX tool only to learn the iX path.
    /// </summary>
    internal static class ArgsIn
    {
        public const string StartIxFromPlugin = "StartIxFromPlugin";
    }

    /// <summary>
    /// Why an iX external tool is provided.
    /// </summary>
    internal enum LaunchType
    {
        /// <summary>
        /// The builder passes LaunchType.Build.ToString(), the text "Build", as the external tool
        /// argument in its version check.
        /// </summary>
        Build
    }

    /// <summary>
    /// The controller of the tags that scripts add: the one that the builder's tags use.
    /// </summary>
    internal static class IxApiDataArea
    {
        public const string Unknown = IxConstants.ControllerName;
    }

    /// <summary>
    /// The solution-part target that the iX builder handles.
    /// </summary>
    internal static class HmiApplicationNameGenerator
    {
        /// <summary>
        /// The builder compares solution-part targets with this value. Only parts targeting
        /// TargetSupportId.IX get iX script imports and rebuild flags.
        /// </summary>
        public const string HmiApplicationName = TargetSupportId.IX;
    }

    /// <summary>
    /// The names of the serial ports that a panel maps to iX's COM1 to COM4.
    /// </summary>
    internal static class SerialConstants
    {
        /// <summary>
        /// The builder's GetComPort maps exactly these four names to 1 to 4. Any other port name
        /// maps to 0.
        /// </summary>
        internal static class ComPortNames
        {
            public const string ComPortCom1 = "COM1";
            public const string ComPortCom2 = "COM2";
            public const string ComPortCom3 = "COM3";
            public const string ComPortCom4 = "COM4";
        }
    }

    /// <summary>
    /// A device that runs an HMI application.
    /// </summary>
    public interface IHmiDevice
    {
    }
}

namespace TelriRa.Brand
{
    /// <summary>
    /// The brand name of the Neo (iX) panels, as the portal's brand texts name it.
    /// </summary>
    internal static class ApplicationBrandTexts
    {
        public static string NeoBrandName => PluginBrandTexts.IxDeveloperName;
    }
}
