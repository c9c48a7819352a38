/*
 * MEF-exported docking tool window wrapping the network scan view, taking over that view's data
 * context once its XAML has loaded.
 */
#region Using

using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using TelriRa.AutomationPortal.Devices.ScanNetwork.Views;

#endregion


namespace TelriRa.AutomationPortal.Main.Private.Views.DockingWindows
{
    [Export]
    internal partial class ScanNetworkToolWindow
    {
        public ScanNetworkToolWindow()
        {
            InitializeComponent();
            this.DataContext = m_ScanNetworkView.DataContext;
        }
    }
}
