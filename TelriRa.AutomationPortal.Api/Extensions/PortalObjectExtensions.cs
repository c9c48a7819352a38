/*
 * Views an IPortalObject as an IBuildable through an as-cast; an object that isn't one, or null,
 * yields null.
 */
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Extensions
{
    public static class PortalObjectExtensions
    {
        public static IBuildable ToIBuildable(this IPortalObject portalObject)
        {
            return portalObject as IBuildable;
        }
    }
}
