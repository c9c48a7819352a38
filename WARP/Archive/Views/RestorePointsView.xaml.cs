/*
 * Code-behind for a WPF user control that only loads its XAML markup and adds no logic of its own.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using TelriRa.AutomationPortal.Api.ComponentModel;
using Cinch;
using ActiproSoftware.Windows.Controls.DataGrid;


namespace TelriRa.AutomationPortal.Archive.Views
{
    /// <summary>
    /// Interaction logic for RestorePointsView.xaml
    /// </summary>
    public partial class RestorePointsView : UserControl
    {
        public RestorePointsView()
        {
            // Creates the controls declared in the XAML; skipping it leaves the control empty.
            InitializeComponent();
        }
    }
}
