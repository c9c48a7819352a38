// Strongly typed access to the device service texts (TelriRa.Warp.Properties.Resources).
namespace TelriRa.Warp.Properties
{
    using System.Globalization;
    using System.Resources;

    internal static class Resources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager("TelriRa.Warp.Properties.Resources", typeof(Resources).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string ErrorWhileDevice => ResourceManager.GetString("ErrorWhileDevice", Culture);

        public static string Warp_DeviceService_Title => ResourceManager.GetString("Warp_DeviceService_Title", Culture);

        public static string WARP_DeviceServiceDeviceWithTheIdIsAlreadyLoaded0ItWillNotBeUsedAgain => ResourceManager.GetString("WARP_DeviceServiceDeviceWithTheIdIsAlreadyLoaded0ItWillNotBeUsedAgain", Culture);

        public static string WARP_DuplicateDevice => ResourceManager.GetString("WARP_DuplicateDevice", Culture);
    }
}
