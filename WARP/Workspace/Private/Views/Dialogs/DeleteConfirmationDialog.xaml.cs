/*
 * Code-behind for a Cinch popup window registered under its view model's lookup key. It only loads
 * its XAML, so its behaviour comes from the markup and view model.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace TelriRa.AutomationPortal.Workspace.Private.Views.Dialogs
{
    using Cinch;

    /// <summary>
    /// Interaction logic for DeleteConfirmationDialog.xaml
    /// </summary>
    [PopupNameToViewLookupKeyMetadata("DeleteConfirmationDialogViewModel", typeof(DeleteConfirmationDialog))]
    internal partial class DeleteConfirmationDialog : Window
    {
        public DeleteConfirmationDialog()
        {
            this.InitializeComponent();
        }
    }
}
