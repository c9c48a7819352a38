/*
 * Opens ValriTec externally, either plainly or at the cloud tags tab filtered by an Ix portal
 * object's namespace.
 */
using TelriRa.ValriTec.WarpPlugin.Workspace;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.ValriTec.WarpPlugin.Services
{
    public interface IValriTecBrowserService
    {
        void OpenExternalValriTec(ICloudPortalObject valriTecPortalObject);
        void OpenExternalValriTecCloudTagsTabFilteredByNamespace(ICloudPortalObject cloudPortalObject, IPortalObject ixPortalObject, string accessToken);
    }
}
