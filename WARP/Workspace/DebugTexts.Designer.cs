// Strongly typed access to the workspace debug texts (DebugTexts.resx).
namespace TelriRa.AutomationPortal.Workspace
{
    using System.Globalization;
    using System.Resources;

    internal static class DebugTexts
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager("TelriRa.AutomationPortal.Workspace.DebugTexts", typeof(DebugTexts).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string FailedStartResourceDebug => ResourceManager.GetString("FailedStartResourceDebug", Culture);
    }
}
