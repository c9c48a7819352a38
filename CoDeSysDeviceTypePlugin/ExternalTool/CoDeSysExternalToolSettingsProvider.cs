/*
 * Publishes CoDeSys as an external tool through MEF under both settings-provider contracts. It
 * supplies the fixed identifiers, title, order and matching flags used to list the tool, and
 * creates its settings view on first request.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.UserSettings;

namespace TelriRa.CoDeSysDeviceTypePlugin.ExternalTool
{
    [Export(typeof(IExternalToolSettingsProvider))]
    [Export(typeof(ICoDeSysExternalToolSettingsProvider))]
    public class CoDeSysExternalToolSettingsProvider : ICoDeSysExternalToolSettingsProvider, IExternalToolSettingsProvider
    {

        [ImportingConstructor]
        public CoDeSysExternalToolSettingsProvider(IUserSettings userSettings)
        {
            // The icon comes from the localization resources and is set once, when MEF builds the
            // instance.
            Image = Localization.CoDeSys_16x16;
        }


        public string Image { get; set; }

        public string Profile { get; set; }

        private Control m_View;

        public Control View
        {
            // The view is created on first access and cached, so every later read returns the same
            // control instance.
            get { return m_View ?? (m_View = new CoDeSysExternalToolSettingsView()); }
        }

        public string PackageId
        {
            get { return "CoDeSys3"; }
        }

        public string PackageParentId
        {
            get { return ""; }
        }

        public string PartOfSoftwareDisplayNameInRegistry
        {
            get { return "CoDeSys"; }
        }

        public string RequiredVersion
        {
            get { return ""; }
        }

        public string Title
        {
            get { return CoDeSys.Title;  }
        }

        /// <summary>
        /// The fixed value 100 is this tool's position when providers are ordered.
        /// </summary>
        public int Order
        {
            get { return 100; }
        }

        public bool RequireSpecificVersion
        {
            get { return false; }
        }

        public bool RequireExactDisplayNameMatch
        {
            get { return false; }
        }
    }
}
