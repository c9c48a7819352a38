/*
 * Popup window registered under the lookup key "CreateFolderViewModel", so a popup requested by
 * that name opens this view.
 */
using System.Windows;
using Cinch;

namespace TelriRa.AutomationPortal.ProductCatalog.Views
{
    /// <summary>
    /// Interaction logic for CreateFolderView.xaml
    /// </summary>
    [PopupNameToViewLookupKeyMetadata("CreateFolderViewModel", typeof(CreateFolderView))]
    public partial class CreateFolderView : Window
    {
        public CreateFolderView()
        {
            this.InitializeComponent();
        }
    }
}
