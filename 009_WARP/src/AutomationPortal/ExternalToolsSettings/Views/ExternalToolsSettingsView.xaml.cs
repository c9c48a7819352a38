using Cinch;
using System.Windows;

namespace TelriRa.AutomationPortal.ExternalToolsSettings.Views;

[PopupNameToViewLookupKeyMetadataAttribute(nameof(ExternalToolsSettingsViewModel), typeof(ExternalToolsSettingsView))]
public partial class ExternalToolsSettingsView : Window
{
    public ExternalToolsSettingsView()
    {
        InitializeComponent();
    }
}
