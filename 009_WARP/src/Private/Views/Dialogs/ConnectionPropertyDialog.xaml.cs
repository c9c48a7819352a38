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
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Designer generated code does use this field")]
        private TextBox m_BaudRateTextBox;

        public ConnectionPropertyDialog()
        {
            this.InitializeComponent();
            this.Loaded += this.OnWindowLoaded;
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            this.m_BaudRateTextBox.Focus();
        }
    }
}
