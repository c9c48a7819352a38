// Strongly typed access to the document explorer texts (Resources/Strings.resx).
namespace TelriRa.AutomationPortal.DocumentExplorer.Resources
{
    using System.Globalization;
    using System.Resources;

    internal static class Strings
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager("TelriRa.AutomationPortal.DocumentExplorer.Resources.Strings", typeof(Strings).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string Api__DocumentWebServiceConnectToWebApiFailedDetailed => ResourceManager.GetString("Api__DocumentWebServiceConnectToWebApiFailedDetailed", Culture);

        public static string Category_General => ResourceManager.GetString("Category_General", Culture);
    }
}
