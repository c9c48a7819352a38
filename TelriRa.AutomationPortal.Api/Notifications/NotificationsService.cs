using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Issues;

namespace TelriRa.AutomationPortal.Api.Notifications
{
    /// <summary>
    /// Shows a notification about a portal object as an issue in the portal's issue list.
    /// </summary>
    [Export(typeof(INotificationsService))]
    internal class NotificationsService : INotificationsService
    {
        /// <summary>
        /// Lazy defers resolving IIssueService until the first notification.
        /// </summary>
        private readonly Lazy<IIssueService> m_IssueService;

        [ImportingConstructor]
        public NotificationsService(Lazy<IIssueService> issueService)
        {
            m_IssueService = issueService;
        }

        public void Notify(IPortalObject portalObject, string header, string message, IssueType issueType)
        {
            // The resolve action does nothing, so resolving only marks the issue resolved; the
            // issue has no options and no state.
            m_IssueService.Value.Issues.Add(new IssueContext(portalObject, header, message, context => { }, issueType));
        }
    }
}
