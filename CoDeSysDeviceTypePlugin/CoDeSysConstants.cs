/*
 * String constants naming CreateSymbolConfiguration, DeviceIdentification, Type, Id and Version
 * entries, plus the vendor name.
 */
namespace TelriRa.CoDeSysDeviceTypePlugin
{
    internal static class CoDeSysConstants
    {
        public const string CreateSymbolConfiguration = "CreateSymbolConfiguration";
        public const string DeviceIdentification = "DeviceIdentification";
        public const string Type = "Type";
        public const string IdKey = "Id";
        public const string VersionKey = "Version";
        public const string VendorName = "CoDeSys";
    }
}
