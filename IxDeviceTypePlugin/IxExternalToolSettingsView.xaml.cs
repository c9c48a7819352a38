namespace TelriRa.IxDeviceTypePlugin
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    /// <summary>
    /// Represents the user interface for setting the developer path of the user.
    /// </summary>
    public partial class IxExternalToolSettingsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IxExternalToolSettingsView"/> class.
        /// </summary>
        public IxExternalToolSettingsView()
        {
            // Builds the controls declared in the XAML. It must run before any of them are
            // touched.
            this.InitializeComponent();
        }
    }
}
