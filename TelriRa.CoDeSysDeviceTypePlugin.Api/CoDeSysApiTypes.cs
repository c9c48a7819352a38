using TelriRa.AutomationPortal.Api.Target;
using TelriRa.AutomationPortal.Api.AutoStart;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    /// <summary>
    /// The starter of CODESYS (exported by the CODESYS plug-in, imported by the plug-ins that open CODESYS).
    /// </summary>
    public interface ICoDeSysStartable : IStartable
    {
    }

    /// <summary>
    /// Marks a BFI (fieldbus interface) device.
    /// </summary>
    public interface IBFIDevice
    {
    }

    /// <summary>
    /// The identity of the BFI devices in CODESYS.
    /// </summary>
    public static class BFIDeviceTypePlugin
    {
        /// <summary>
        /// The solution target that CODESYS builds (a BFI object takes CODESYS solution parts).
        /// </summary>
        public const string BfiCodeSysPluginProductName = TargetSupportId.CODESYS;
    }

    /// <summary>
    /// The slot order check in IOObject runs only when a serial or Ethernet port carries a protocol
    /// whose name matches this value, compared case-insensitively.
    /// </summary>
    internal static class PluginIdentity
    {
        /// <summary>
        /// The fieldbus of an IO head whose slot order is checked.
        /// </summary>
        public const string DefaultProtocol = "EtherCAT";
    }
}
