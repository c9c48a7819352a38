namespace TelriRa.AutomationPortal.Archive.Private.Services
{
    using Brand;

    /// <summary>
    /// Layout of a project archive: the project's files under <see cref="PortalObjectsDirectory"/>, device files under <see cref="ResourcesFolderName"/>.
    /// </summary>
    internal static class ProjectPackageContract
    {
        public const string PortalObjectsDirectory = "Project";

        public const string ResourcesFolderName = "Resources";

        public static string PortalObjectsFilename => ApplicationBrandTexts.PortalObjectsFileName;

        public static string ProjectSettingsFilenameExtension => ApplicationBrandTexts.ProjectFileExtension;
    }
}
