/*
 * Code-behind that only loads this user control's XAML-declared layout when constructed.
 */
using System.Windows.Controls;

namespace TelriRa.AutomationPortal.MainToolbar.Private.Views
{
    internal partial class InstalledPackagesView : UserControl
    {
        public InstalledPackagesView()
        {
            this.InitializeComponent();
        }
    }
}
