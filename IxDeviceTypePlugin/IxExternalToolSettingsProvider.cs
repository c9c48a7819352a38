namespace TelriRa.IxDeviceTypePlugin
{
    using TelriRa.AutomationPortal.Api.UserSettings;
    using TelriRa.IxDeviceTypePlugin.Api;
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using TelriRa.IxDeviceTypePlugin.Api.Properties;

    /// <summary>
    /// Represents the settings for external tool settings for this plugin and enables the plugin to be
    /// a part of the external tool settings for Engine.
    /// </summary>
    [Export(typeof(IExternalToolSettingsProvider))]
    [Export(typeof(IIxExternalToolSettingsProvider))]
    public class IxExternalToolSettingsProvider : IIxExternalToolSettingsProvider, IExternalToolSettingsProvider
    {
        /// <summary>
        /// Empty until the constructor assigns the logo URI. The setter stores whatever it is
        /// given, null included.
        /// </summary>
        private string imageUri = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="IxExternalToolSettingsProvider"/> class.
        /// </summary>
        [ImportingConstructor]
        public IxExternalToolSettingsProvider()
        {
            // Pack URI of an image built into the IxDeviceTypePlugin assembly. It resolves only
            // while that image is compiled there as a WPF Resource at Images/IXLogo32.png.
            this.Image = "pack://application:,,,/IxDeviceTypePlugin;component/Images/IXLogo32.png";
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <value>The image.</value>
        public string Image
        {
            // Image is a plain backing-field property and raises no change notification.
            get { return this.imageUri; }
            set { this.imageUri = value; }
        }

        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <value>The view.</value>
        public Control View
        {
            // Every read builds a new view, so two reads give two separate controls with separate
            // state.
            get { return new IxExternalToolSettingsView(); }
        }

        /// <summary>
        /// Gets the package id.
        /// </summary>
        /// <value>The package identifier.</value>
        public string PackageId => Resources.IxPackageId;

        /// <summary>
        /// Gets the package parent id.
        /// </summary>
        /// <value>The package parent identifier.</value>
        public string PackageParentId => Resources.IxParentId;

        /// <summary>
        /// Gets the part of software display name in registry.
        /// </summary>
        /// <value>The part of software display name in registry.</value>
        public string PartOfSoftwareDisplayNameInRegistry => Resources.IxSoftwareName;

        /// <summary>
        /// Gets the required version of the software.
        /// </summary>
        /// <value>The required version.</value>
        public string RequiredVersion => Resources.IxRequiredVersion;

        /// <summary>
        /// Gets the title of the <see cref="IExternalToolSettingsProvider" />.
        /// </summary>
        /// <value>The title.</value>
        public string Title => Resources.IxSoftwareName;

        /// <summary>
        /// Gets the order.
        /// </summary>
        /// <value>The order.</value>
        public int Order => 1;

        /// <summary>
        /// Gets a value indicating whether [require specific version].
        /// </summary>
        /// <value><c>true</c> if [require specific version]; otherwise, <c>false</c>.</value>
        public bool RequireSpecificVersion => false;

        /// <summary>
        /// Gets a value indicating whether [require exact display name match].
        /// </summary>
        /// <value><c>true</c> if [require exact display name match]; otherwise, <c>false</c>.</value>
        public bool RequireExactDisplayNameMatch => true;
    }
}
