using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.PackageBuilder.PackageModel;
using System.ComponentModel.Composition;
using System.Xml.Serialization;

namespace TelriRa.AutomationPortal.Packages.Models
{
    /// <summary>
    /// Overrides the PortalPackage with settings necessary in portal.
    /// </summary>
    [System.Serializable]
    [XmlRoot("PortalPackage")]
    public class PortalPackageModel : PortalPackage
    {
        private string m_Image;
        /// <summary>
        /// ctor for serializer.
        /// </summary>
        public PortalPackageModel()
        {
        }

        /// <summary>
        /// Default ctor.
        /// </summary>
        public PortalPackageModel(IExternalToolSettingsProvider externalToolSettingsProvider)
        {
            // The XML serializer ignores this and uses the parameterless ctor. A deserialized
            // model therefore has no provider.
            ExternalToolSettingsProvider = externalToolSettingsProvider;
            // Only this ctor sets IsSoftware. Instances built by the serializer keep the value
            // read from XML.
            IsSoftware = true;
        }

        /// <summary>
        /// Gets the IExternalToolSettingsProvider to handle the execution of custom command.
        /// </summary>
        [XmlIgnore]
        public IExternalToolSettingsProvider ExternalToolSettingsProvider { get; set; }
    }
}
