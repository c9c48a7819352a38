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
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Field m_ScanNetworkView is used by XAML")]
        internal ScanNetworkView m_ScanNetworkView;
        public ScanNetworkToolWindow()
        {
            InitializeComponent();
            this.DataContext = m_ScanNetworkView.DataContext;
        }
    }
}
