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
    }
}
