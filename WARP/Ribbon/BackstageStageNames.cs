namespace TelriRa.AutomationPortal.Ribbon
{
    /// <summary>The names of the backstage stages that are opened by name (IBackstageService.Open/OpenAsync).</summary>
    internal static class BackstageStageNames
    {
        /// <summary>Saves an unnamed project.</summary>
        public const string SaveProject = "SaveProject";

        /// <summary>Saves the project under a new name.</summary>
        public const string SaveProjectAs = "SaveProjectAs";
    }
}
