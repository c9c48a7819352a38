/*
 * Sends a notification about a portal object, with a header, a message and an issue type.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Issues;

namespace TelriRa.AutomationPortal.Api.Notifications
{
    public interface INotificationsService
    {
        void Notify(
            IPortalObject portalObject,
            string header,
            string message,
            IssueType issueType);
    }
}
