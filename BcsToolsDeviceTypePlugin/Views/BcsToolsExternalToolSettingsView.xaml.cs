/*
 * Code-behind for the settings view; the constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace TelriRa.BcsToolsDeviceTypePlugin.Views
{
    /// <summary>
    /// Interaction logic for BcsToolsExternalToolSettingsView.xaml
    /// </summary>
    public partial class BcsToolsExternalToolSettingsView : UserControl
    {
        public BcsToolsExternalToolSettingsView()
        {
            InitializeComponent();
        }
    }
}
