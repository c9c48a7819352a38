/*
 * Maps between portal objects: finds the cloud portal object for a portal object, the non-cloud
 * portal object for a connection, or both at once for one connection.
 */
using TelriRa.ValriTec.WarpPlugin.Workspace;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.ValriTec.WarpPlugin.Services
{
    public interface IPortalObjectLookupService
    {
        ICloudPortalObject GetCloudPortalObject(IPortalObject portalObject);

        IPortalObject GetNonCloudPortalObject(IConnectionObject connectionObject);

        (ICloudPortalObject cloudPortalObject, IPortalObject nonCloudPortalObject) GetCloudAndNonCloudPortalObjects(IConnectionObject connection);
    }
}
