/*
 * Views an IBuildable as an IPortalObject through an as-cast; an object that isn't one, or null,
 * yields null.
 */
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Extensions
{
    public static class BuildableExtensions
    {
        public static IPortalObject ToIPortalObject(this IBuildable buildable)
        {
            return buildable as IPortalObject;
        }
    }
}
