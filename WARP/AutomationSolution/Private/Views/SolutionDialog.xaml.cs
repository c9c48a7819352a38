/*
 * Code-behind for a dialog window whose constructor only loads its XAML. The attribute registers
 * the window under the lookup key "SolutionDialogViewModel" for Cinch's popup lookup.
 */
using System.Windows;
using Cinch;

namespace TelriRa.AutomationPortal.AutomationSolution.Private.Views
{
    /// <summary>
    /// Interaction logic for SolutionDialog.xaml
    /// </summary>
    [PopupNameToViewLookupKeyMetadata("SolutionDialogViewModel", typeof(SolutionDialog))]
    internal partial class SolutionDialog : Window
    {
        public SolutionDialog()
        {
            this.InitializeComponent();
        }
    }
}
