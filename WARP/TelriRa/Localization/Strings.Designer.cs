// Strongly typed access to WARP's argument check texts.
namespace TelriRa.Localization
{
    using System.Globalization;
    using System.Resources;

    internal static class Strings
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager("TelriRa.Localization.Strings", typeof(Strings).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string ArgumentIsNull(string argumentName) => string.Format(CultureInfo.CurrentCulture, ResourceManager.GetString("ArgumentIsNull", Culture), argumentName);
    }
}
