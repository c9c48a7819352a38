/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelriRa.AutomationPortal.AutomationSolution.Private.Views
{
    internal partial class CustomUIView : UserControl
    {
        public CustomUIView()
        {
            this.InitializeComponent();
        }
    }
}
