/*
 * Code-behind for a WPF window that the popup lookup attribute maps to the external tools settings
 * view model's name.
 */
using Cinch;
using System.Windows;
using TelriRa.AutomationPortal.ExternalToolsSettings.ViewModels;

namespace TelriRa.AutomationPortal.ExternalToolsSettings.Views;

[PopupNameToViewLookupKeyMetadataAttribute(nameof(ExternalToolsSettingsViewModel), typeof(ExternalToolsSettingsView))]
public partial class ExternalToolsSettingsView : Window
{
    public ExternalToolsSettingsView()
    {
        InitializeComponent();
    }
}
