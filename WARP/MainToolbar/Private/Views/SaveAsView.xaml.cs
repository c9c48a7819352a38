/*
 * Code-behind whose constructor does nothing beyond loading the XAML-declared control content.
 */
using System.Windows.Controls;

namespace TelriRa.AutomationPortal.MainToolbar.Private.Views
{
    internal partial class SaveAsView : UserControl
    {
        public SaveAsView()
        {
            this.InitializeComponent();
        }
    }
}
