/*
 * Code-behind for the project settings popup; its metadata maps the view model's export name to
 * this view.
 */
using System.Windows;
using Cinch;

namespace TelriRa.AutomationPortal.ProjectSettings.Private.Views
{
    [PopupNameToViewLookupKeyMetadata("ProjectSettingsViewModel", typeof(ProjectSettingsView))]
    public partial class ProjectSettingsView
    {
        public ProjectSettingsView()
        {
            InitializeComponent();
        }
    }
}
