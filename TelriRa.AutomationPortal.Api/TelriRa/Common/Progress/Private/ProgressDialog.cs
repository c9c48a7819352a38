/*
 * The window for the progress dialog, registered under the popup key ProgressDialogViewModel,
 * which passes its closing on to the view model's ClosingCommand.
 */
using System.ComponentModel;
using System.Windows;
using Cinch;

namespace TelriRa.Common.Progress.Private
{
    /// <summary>
    /// ProgressDialog
    /// </summary>
    [PopupNameToViewLookupKeyMetadata("ProgressDialogViewModel", typeof(ProgressDialog))]
    internal partial class ProgressDialog : Window
    {
        public ProgressDialog()
        {
            this.InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The command gets the CancelEventArgs, through which it can cancel the close; nothing
            // happens when the DataContext is another type.
            base.OnClosing(e);
            (this.DataContext as ProgressDialogViewModel)?.ClosingCommand.Execute(new EventToCommandArgs(e));
        }
    }
}
