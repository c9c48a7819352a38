/*
 * Adds external tools to a portal object; the arguments default to null.
 */
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Devices.ExternalTools
{
    public interface IExternalToolService
    {
        void AddExternalTools(IPortalObject portalObject, IExternalToolArgs args = null);
    }
}
