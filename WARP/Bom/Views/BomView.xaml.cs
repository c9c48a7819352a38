/*
 * Code-behind for a XAML view; construction only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelriRa.AutomationPortal.Bom.Views
{
    public partial class BomView
    {
        public BomView()
        {
            this.InitializeComponent();
        }
    }
}
