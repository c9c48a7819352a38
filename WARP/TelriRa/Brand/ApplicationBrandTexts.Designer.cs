// Strongly typed access to ApplicationBrandTexts.resx: the names, file extensions and folders of the WARP brand.
namespace TelriRa.Brand
{
    using System.Globalization;
    using System.Resources;

    internal static class ApplicationBrandTexts
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager("TelriRa.Brand.ApplicationBrandTexts", typeof(ApplicationBrandTexts).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string Company => ResourceManager.GetString("Company", Culture);

        public static string ProductName => ResourceManager.GetString("ProductName", Culture);

        public static string DefaultProjectPath => ResourceManager.GetString("DefaultProjectPath", Culture);

        public static string ProjectFileExtension => ResourceManager.GetString("ProjectFileExtension", Culture);

        public static string PortalProjectFilter => ResourceManager.GetString("PortalProjectFilter", Culture);

        public static string ProjectArchiveFileExtension => ResourceManager.GetString("ProjectArchiveFileExtension", Culture);

        public static string PortalArchiveExtension => ResourceManager.GetString("PortalArchiveExtension", Culture);

        public static string PortalArchiveFilter => ResourceManager.GetString("PortalArchiveFilter", Culture);

        public static string PortalObjectsFileName => ResourceManager.GetString("PortalObjectsFileName", Culture);

        public static string DesignerObjectsFileName => ResourceManager.GetString("DesignerObjectsFileName", Culture);

        public static string RestorePointFolderName => ResourceManager.GetString("RestorePointFolderName", Culture);

        public static string TemporaryFolderName => ResourceManager.GetString("TemporaryFolderName", Culture);

        public static string DeviceFolderName => ResourceManager.GetString("DeviceFolderName", Culture);

        public static string AlertFileSearchPattern => ResourceManager.GetString("AlertFileSearchPattern", Culture);

        public static string Deploy_MessageBox_OverwriteFiles_Caption => ResourceManager.GetString("Deploy_MessageBox_OverwriteFiles_Caption", Culture);

        public static string Deploy_MessageBox_OverwriteFiles_Message => ResourceManager.GetString("Deploy_MessageBox_OverwriteFiles_Message", Culture);
    }
}
