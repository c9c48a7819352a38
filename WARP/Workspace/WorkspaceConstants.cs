namespace TelriRa.AutomationPortal.Workspace
{
    /// <summary>
    /// Internal, so only code in this assembly can use these values.
    /// </summary>
    internal static class WorkspaceConstants
    {
        /// <summary>
        /// Extension of the workspace images (the project thumbnail that the designer writes as PNG).
        /// </summary>
        public const string ImageFileSuffix = ".png";
    }
}
