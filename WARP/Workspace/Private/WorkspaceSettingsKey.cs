namespace TelriRa.AutomationPortal.Workspace.Private
{
    /// <summary>
    /// Keys of the workspace's entries in the user settings.
    /// </summary>
    internal static class WorkspaceSettingsKey
    {
        /// <summary>
        /// Renaming this value loses the display mode users saved under the old key.
        /// </summary>
        public const string DisplayMode = "WorkspaceDisplayMode";
    }
}
