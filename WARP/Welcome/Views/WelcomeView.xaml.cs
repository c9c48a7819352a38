/*
 * Code-behind for the welcome page control: it is exported for MEF composition and only loads its
 * XAML.
 */
using TelriRa.AutomationPortal.Welcome.ViewModels;
using TelriRa.CommonSystemServices.IO;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace TelriRa.AutomationPortal.Welcome.Views
{
    [Export]
    public partial class WelcomeView : UserControl
    {
        public WelcomeView() => InitializeComponent();
    }
}
