/*
 * Code-behind that only loads this user control's XAML-declared content when constructed.
 */
using System.Windows.Controls;

namespace TelriRa.AutomationPortal.MainToolbar.Private.Views
{
    internal partial class OpenView : UserControl
    {
        public OpenView()
        {
            this.InitializeComponent();
        }
    }
}
