/*
 * A connection that is itself a portal object, drop target and identifiable item, holding its two
 * connected ends and a settable driver name for each.
 */
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.Api.Connection
{
    public interface IConnectionObject : IPortalObject, IDropTarget, IIdentifiable
    {
        IConnectedObject First { get; }
        string FirstDriverName { get; set; }

        IConnectedObject Second { get; }
        string SecondDriverName { get; set; }
    }
}
