/*
 * Asynchronous startup and shutdown hooks for the portal application.
 */
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Api.Interfaces
{
    public interface IPortalApplicationLifecycleHandler
    {
        Task OnStartup();
        Task OnShutdown();
    }
}
