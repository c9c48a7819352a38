/*
 * Code-behind whose constructor only loads this control's XAML-declared content.
 */
using System.Windows.Controls;

namespace TelriRa.AutomationPortal.MainToolbar.Private.Views
{
    internal partial class AboutView : UserControl
    {
        public AboutView()
        {
            this.InitializeComponent();
        }
    }
}
