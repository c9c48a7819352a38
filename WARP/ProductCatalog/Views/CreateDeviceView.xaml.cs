/*
 * Popup window registered under the lookup key "CreateDeviceViewModel", so a popup requested by
 * that name opens this view.
 */
using System.Windows;
using Cinch;

namespace TelriRa.AutomationPortal.ProductCatalog.Views
{
    /// <summary>
    /// Interaction logic for CreateDeviceView.xaml
    /// </summary>
    [PopupNameToViewLookupKeyMetadata("CreateDeviceViewModel", typeof(CreateDeviceView))]
    public partial class CreateDeviceView : Window
    {
        public CreateDeviceView()
        {
            this.InitializeComponent();
        }
    }
}
