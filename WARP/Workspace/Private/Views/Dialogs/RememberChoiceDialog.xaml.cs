using System.Windows;

namespace TelriRa.AutomationPortal.Workspace.Private.Views.Dialogs
{
    using Cinch;

    /// <summary>
    /// Interaction logic for RememberChoiceDialog.xaml
    /// </summary>
    [PopupNameToViewLookupKeyMetadata("RememberChoiceDialogViewModel", typeof(RememberChoiceDialog))]
    public partial class RememberChoiceDialog : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RememberChoiceDialog"/> class.
        /// </summary>
        public RememberChoiceDialog()
        {
            // Loads the window's XAML, which must happen before anything touches the controls
            // declared in the markup.
            this.InitializeComponent();
        }
   }
}
