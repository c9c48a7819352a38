/*
 * Code-behind for the network scan view, exported through MEF; its constructor only loads the XAML
 * layout.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;


namespace TelriRa.AutomationPortal.Devices.ScanNetwork.Views
{
    /// <summary>
    /// Interaction logic for ScanNetworkView.xaml
    /// </summary>
    [Export]
    public partial class ScanNetworkView : UserControl
    {
        public ScanNetworkView()
        {
            this.InitializeComponent();
        }
    }
}
