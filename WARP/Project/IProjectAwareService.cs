/*
 * Keeps a registry of project-aware objects and sends project opened, closing and closed
 * notifications.
 */
using TelriRa.Common.Project;

namespace TelriRa.AutomationPortal.Project
{
    public interface IProjectAwareService
    {
        void Register(IProjectAware projectAware);
        void Unregister(IProjectAware projectAware);

        void NotifyProjectOpened();
        void NotifyProjectClosing();

        void NotifyProjectClosed();
    }
}
