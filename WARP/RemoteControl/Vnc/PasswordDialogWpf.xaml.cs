/*
 * Shows a modal password prompt: GetPassword opens the dialog, blocks until OK, Cancel or Return
 * closes it, and returns the typed password only when the result is true, otherwise null.
 */
using System.Windows;
using System.Windows.Input;

namespace TelriRa.AutomationPortal.RemoteControl.Vnc
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Interaction logic for PasswordDialogWpf.xaml
    /// </summary>
    public partial class PasswordDialogWpf
    {
        public PasswordDialogWpf()
        {
            InitializeComponent();
        }

        public string Password
        {
            get
            {
                return passwordBox.Password;
            }
        }

        public static string GetPassword()
        {
            bool? dialogResult;
            PasswordDialogWpf diag = new PasswordDialogWpf();
            diag.passwordBox.Focus();
            diag.ShowDialog();

            dialogResult = diag.DialogResult;
            // A null result, such as the window being closed without a button, is treated like
            // Cancel and also yields null.
            if (dialogResult == true)
            {
                return diag.passwordBox.Password;
            }
            else
            {
                return null;
            }
        }

        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window, which lets ShowDialog in GetPassword
            // return.
            this.DialogResult = true;
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OK_Button_KeyUp(object sender, KeyEventArgs e)
        {
            // Return accepts only a non-empty password; any other key enables OK, and an empty box
            // disables it.
            if (passwordBox.Password.Length > 0)
            {
                if (e.Key == Key.Return)
                {
                    DialogResult = true;
                }
                else
                {
                    OK_Button.IsEnabled = true;
                }
            }
            else
            {
                OK_Button.IsEnabled = false;
            }
        }
    }
}
