// Strongly typed access to the project settings texts (Resources/Strings.resx).
namespace TelriRa.AutomationPortal.ProjectSettings.Resources
{
    using System.Globalization;
    using System.Resources;

    internal static class Strings
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager("TelriRa.AutomationPortal.ProjectSettings.Resources.Strings", typeof(Strings).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string WidthGreaterThanZero => ResourceManager.GetString("WidthGreaterThanZero", Culture);

        public static string HeightGreaterThanZero => ResourceManager.GetString("HeightGreaterThanZero", Culture);
    }
}
