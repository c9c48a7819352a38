using System.Windows;

namespace TelriRa.AutomationPortal.Workspace.Private.Views.Dialogs
{
    using Cinch;

    /// <summary>
    /// Interaction logic for SaveProjectAtBuildDialog.xaml
    /// </summary>
    [PopupNameToViewLookupKeyMetadata("SaveProjectAtBuildViewModel", typeof(SaveProjectAtBuildDialog))]
    public partial class SaveProjectAtBuildDialog : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SaveProjectAtBuildDialog"/> class.
        /// </summary>
        public SaveProjectAtBuildDialog()
        {
            // This window is registered under the key "SaveProjectAtBuildViewModel", without
            // "Dialog", so callers must use that exact string.
            this.InitializeComponent();
        }
    }
}
