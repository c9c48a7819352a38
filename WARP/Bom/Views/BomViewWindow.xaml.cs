/*
 * Code-behind for a XAML user control exported through MEF under its own type; construction only
 * loads its markup.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace TelriRa.AutomationPortal.Bom.Views
{
    [Export]
    public partial class BomWindow : UserControl
    {

        public BomWindow()
        {
            this.InitializeComponent();
        }
    }
}
