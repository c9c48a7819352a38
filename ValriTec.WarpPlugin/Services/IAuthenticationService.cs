/*
 * Authentication keyed by cloud portal object: prepare it on load, query its login state and log
 * out; only token retrieval accepts any IPortalObject, and it returns an error message alongside
 * the token.
 */
using TelriRa.ValriTec.WarpPlugin.Workspace;
using TelriRa.AutomationPortal.Api.Data;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.Services
{
    public interface IAuthenticationService
    {
        Task InitializeAuthenticatorOnLoadAsync(ICloudPortalObject cloudPortalObject);
        bool IsAuthenticated(ICloudPortalObject cloudPortalObject);
        Task<(string accessToken, string errorMessage)> RetrieveAccessTokenAsync(IPortalObject portalObject);
        Task LogoutAsync(ICloudPortalObject cloudPortalObject);
    }
}
