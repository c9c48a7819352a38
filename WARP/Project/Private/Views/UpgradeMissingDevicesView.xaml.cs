/*
 * Popup window mapped to the "UpgradeMissingDevicesViewModel" lookup key; its hyperlink handler
 * starts a process for the link's absolute URI, opening it outside the application.
 */
using System.ComponentModel.Composition;
using Cinch;
using System.Diagnostics.CodeAnalysis;

namespace TelriRa.AutomationPortal.Project.Private.Views
{
    [PopupNameToViewLookupKeyMetadataAttribute("UpgradeMissingDevicesViewModel", typeof(UpgradeMissingDevicesView))]
    public partial class UpgradeMissingDevicesView
    {
        public UpgradeMissingDevicesView()
        {
            this.InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marks the navigation request as handled once the link has been opened.
            e.Handled = true;
        }
    }
}
