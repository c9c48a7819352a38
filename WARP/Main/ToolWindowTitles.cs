namespace TelriRa.AutomationPortal.Main
{
    /// <summary>
    /// The titles of the tool windows of the main dock site, by which the ribbon, the tool window behaviours and
    /// <see cref="IDockSiteService.OpenToolWindow"/> find them.
    /// </summary>
    public static class ToolWindowTitles
    {
        /// <summary>
        /// These strings are the keys callers look windows up by, so changing one changes which
        /// window every caller finds.
        /// </summary>
        public const string ProjectExplorer = "Project Explorer";
        public const string PropertyGrid = "Properties";
        public const string Workspace = "Workspace";
        public const string ProductCatalog = "Product Catalog";
        public const string ScanNetwork = "Scan Network";
        public const string Messages = "Messages";
        public const string Variables = "Variables";
        public const string Test = "Test";
        public const string Bom = "BOM";
        public const string RestorePoints = "Restore Points";
        public const string DocumentExplorer = "Documents";
        public const string DeviceEditor = "Device Editor";

        /// <summary>
        /// Gets the title of the tool window that shows the view (a view of the docking windows region), or null.
        /// </summary>
        internal static string Of(object view)
        {
            // Matches on the simple type name only, so renaming a view class makes it map to null,
            // and two view types with the same name in different namespaces get the same title. A
            // null view also gives null.
            switch (view?.GetType().Name)
            {
                case "ProjectExplorerToolWindow": return ProjectExplorer;
                case "PropertyGridToolWindow": return PropertyGrid;
                case "WorkspaceWindow": return Workspace;
                case "ProductCatalogToolWindow": return ProductCatalog;
                case "ScanNetworkToolWindow": return ScanNetwork;
                case "MessagesToolWindow": return Messages;
                case "VariablesEditorWindow": return Variables;
                case "TestToolWindow": return Test;
                case "BomWindow": return Bom;
                case "RestorePointsToolWindow": return RestorePoints;
                case "DocumentExplorerWindow": return DocumentExplorer;
                case "DeviceEditorToolWindow": return DeviceEditor;
                default: return null;
            }
        }
    }
}
