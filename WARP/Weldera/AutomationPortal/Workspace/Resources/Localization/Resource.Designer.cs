// Strongly typed access to the builder texts (Resources/Localization/Resource.resx).
namespace Weldera.AutomationPortal.Workspace.Resources.Localization
{
    using System.Globalization;
    using System.Resources;

    internal static class Resource
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager("Weldera.AutomationPortal.Workspace.Resources.Localization.Resource", typeof(Resource).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string GUIUpdateFailure => ResourceManager.GetString("GUIUpdateFailure", Culture);

        public static string SolutionBuileder => ResourceManager.GetString("SolutionBuileder", Culture);

        public static string BuildProgressInProgress => ResourceManager.GetString("BuildProgressInProgress", Culture);

        public static string ActionFailed => ResourceManager.GetString("ActionFailed", Culture);
    }
}
