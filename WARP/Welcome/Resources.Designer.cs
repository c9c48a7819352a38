// Strongly typed access to the welcome page texts (News/Resources.resx).
namespace TelriRa.AutomationPortal.Welcome
{
    using System.Globalization;
    using System.Resources;

    internal static class Resources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager("TelriRa.AutomationPortal.Welcome.Resources", typeof(Resources).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string NewsService_NULL_Article_Title_Text => ResourceManager.GetString("NewsService_NULL_Article_Title_Text", Culture);

        public static string NewsService_NULL_Article_Body_Text => ResourceManager.GetString("NewsService_NULL_Article_Body_Text", Culture);
    }
}
