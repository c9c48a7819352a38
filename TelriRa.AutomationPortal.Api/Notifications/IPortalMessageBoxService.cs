/*
 * Shows information, warning or error message boxes with a header and text, each returning a bool.
 */
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Notifications
{
    public interface IPortalMessageBoxService
    {
        bool ShowInformation(string header, string message);

        bool ShowWarning(string header, string message);

        bool ShowError(string header, string message);
    }
}
