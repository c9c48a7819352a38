/*
 * Code-behind for a WPF window whose constructor only loads its XAML; the attribute supplies the
 * name "CreateRestorePointViewModel" and this window's type as metadata.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using TelriRa.AutomationPortal.Api.ComponentModel;
using Cinch;


namespace TelriRa.AutomationPortal.Archive.Views
{
    /// <summary>
    /// Interaction logic for CreateRestorePointView.xaml
    /// </summary>
    [PopupNameToViewLookupKeyMetadata("CreateRestorePointViewModel", typeof(CreateRestorePointView))]
    public partial class CreateRestorePointView : Window
    {
        public CreateRestorePointView()
        {
            // Builds the elements declared in the XAML; without this call the window shows
            // nothing.
            InitializeComponent();
        }
    }
}
