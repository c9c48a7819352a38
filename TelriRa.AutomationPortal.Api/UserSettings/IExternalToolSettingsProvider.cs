/*
 * Declares settings for an external tool: its ordering, title, WPF view control, package
 * identifiers, version requirements, an image, and rules for matching its display name in the
 * registry.
 */
using System.Windows.Controls;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.UserSettings
{
    public interface IExternalToolSettingsProvider
    {
        int Order { get; }
        string Title { get; }
        Control View { get; }
        string PackageId { get; }
        string PackageParentId { get; }
        string RequiredVersion { get; }
        string Image { get; set; }

        bool RequireExactDisplayNameMatch { get; }

        string PartOfSoftwareDisplayNameInRegistry { get; }
        bool RequireSpecificVersion { get; }
    }
}
