// Strongly typed access to the device editor texts (Translation.resx).
namespace TelriRa.Localization
{
    using System.Globalization;
    using System.Resources;

    internal static class Translation
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager("TelriRa.Localization.Translation", typeof(Translation).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string WARP_FAILED_TO_COPY_INTO_DEVICE_FOLDER => ResourceManager.GetString("WARP_FAILED_TO_COPY_INTO_DEVICE_FOLDER", Culture);

        public static string WARP_CHANGES_HAS_NOT_BEEN_SAVED => ResourceManager.GetString("WARP_CHANGES_HAS_NOT_BEEN_SAVED", Culture);

        public static string WARP_DO_YOU_WANT_TO_SAVE_YOUR_CHANGES => ResourceManager.GetString("WARP_DO_YOU_WANT_TO_SAVE_YOUR_CHANGES", Culture);
    }
}
