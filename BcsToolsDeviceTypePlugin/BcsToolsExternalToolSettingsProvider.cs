/*
 * Describes the external tool's settings page and package requirements: title, icon, sort order,
 * package identifiers, required version and registry display name. The settings view is created
 * lazily.
 */
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.BcsToolsDeviceTypePlugin.Views;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace TelriRa.BcsToolsDeviceTypePlugin
{
    [Export(typeof(IExternalToolSettingsProvider))]
    [Export(typeof(IBcsToolsExternalToolSettingsProvider))]
    public class BcsToolsExternalToolSettingsProvider : IBcsToolsExternalToolSettingsProvider
    {
        [ImportingConstructor]
        public BcsToolsExternalToolSettingsProvider()
        {
            Image = "Images/bcs_tools_logo_16x16.png";
        }

        public string Image { get; set; }

        public int Order => 200;
        public string Title => "BCs tools";
        /// <summary>
        /// Null until View is first read; after that, the same view instance is returned on every
        /// read.
        /// </summary>
        private Control m_View;
        public Control View => m_View ??= new BcsToolsExternalToolSettingsView();
        public string PackageId => "BcsTools";
        public string PackageParentId => "PortalTools";
        public string RequiredVersion => "1.16";
        public string PartOfSoftwareDisplayNameInRegistry => "BCS Tools";
        public bool RequireSpecificVersion => false;
        public bool RequireExactDisplayNameMatch => false;
    }
}
