/*
 * Code-behind for the settings window, whose only logic is confirming the dialog when OK is
 * clicked.
 */
using System.Windows;
using Cinch;

namespace TelriRa.AutomationPortal.AutomationSolution.Private.Views
{
    internal partial class CustomUiWindow : Window
    {
        public CustomUiWindow()
        {
            this.InitializeComponent();
        }

        private void OkButtonClicked(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and makes ShowDialog return true, which
            // CustomUIService checks before committing.
            this.DialogResult = true;
        }
    }
}
