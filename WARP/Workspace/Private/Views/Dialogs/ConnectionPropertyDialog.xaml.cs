/*
 * Code-behind for a Cinch popup window registered under its view model's lookup key. Once the
 * window has loaded, it moves keyboard focus to the baud rate text box.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace TelriRa.AutomationPortal.Workspace.Private.Views.Dialogs
{
    using System.Windows.Controls;

    using Cinch;

    /// <summary>
    /// Interaction logic for ConnectionPropertyDialog.xaml
    /// </summary>
    [PopupNameToViewLookupKeyMetadata("ConnectionPropertyDialogViewModel", typeof(ConnectionPropertyDialog))]
    internal partial class ConnectionPropertyDialog : Window
    {
        public ConnectionPropertyDialog()
        {
            this.InitializeComponent();
            // Focus is set on Loaded, not in the constructor, because the text box can't take
            // focus until the window is shown.
            this.Loaded += this.OnWindowLoaded;
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            this.m_BaudRateTextBox.Focus();
        }
    }
}
