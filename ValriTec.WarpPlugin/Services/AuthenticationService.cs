/*
 * Finds the cloud authenticator linked to a portal object and passes authentication checks,
 * load-time initialization, access token requests and logout on to it. Cloud portal objects get
 * their authenticator from the associated object service. Any other object is looked up through
 * the nearest neighbour service, which uses the first match. When no authenticator is found, the
 * calls return false, a completed task, or an empty token with an error text instead of throwing.
 * Both services are lazy, so neither is resolved until it is first used.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using TelriRa.ValriTec.WarpPlugin.Authentication;
using TelriRa.ValriTec.WarpPlugin.Workspace;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Data;
using static TelriRa.ValriTec.WarpPlugin.Texts.PluginTexts;

namespace TelriRa.ValriTec.WarpPlugin.Services
{
    [Export(typeof(IAuthenticationService))]
    public sealed class AuthenticationService : IAuthenticationService
    {
        private readonly Lazy<INearestNeighbourService> nearestNeighbourService;
        private readonly Lazy<IAssociatedObjectService> associatedObjectService;

        [ImportingConstructor]
        public AuthenticationService(Lazy<INearestNeighbourService> neighbourService, Lazy<IAssociatedObjectService> associatedObjectService)
        {
            this.nearestNeighbourService = neighbourService;
            // The call touches no instance state, so running it before the second field is
            // assigned does no harm.
            UpdateSecurityProtocol();
            this.associatedObjectService = associatedObjectService;
        }

        /// <summary>
        /// The reason is filled only on failure; an empty reason means an authenticator was found.
        /// </summary>
        private (ICloudAuthenticator authenticator, string reason) GetAuthenticator(IPortalObject portalObject)
        {
            if (portalObject is ICloudPortalObject cloudPortalObject)
            {
                return (GetAuthenticatorForCloudCategory(cloudPortalObject), string.Empty);
            }

            var authenticator = nearestNeighbourService.Value.GetAssociated<ICloudAuthenticator>(portalObject).FirstOrDefault();
            return authenticator is null
                ? ((ICloudAuthenticator a, string r))(null, NoCloudConnected)
                : (authenticator, string.Empty);
        }

        private ICloudAuthenticator GetAuthenticatorForCloudCategory(ICloudPortalObject portalObject)
        {
            // The cast throws InvalidCastException if the cloud object does not also implement
            // IIdentifiable.
            return associatedObjectService.Value.GetAssociated<ICloudAuthenticator>((IIdentifiable)portalObject);
        }

        bool IAuthenticationService.IsAuthenticated(ICloudPortalObject cloudPortalObject)
        {
            var authenticator = GetAuthenticatorForCloudCategory(cloudPortalObject);
            return authenticator?.IsAuthenticated ?? false;
        }

        async Task IAuthenticationService.InitializeAuthenticatorOnLoadAsync(ICloudPortalObject cloudPortalObject)
        {
            var authenticator = GetAuthenticatorForCloudCategory(cloudPortalObject);
            await (authenticator?.InitializeAsync() ?? Task.CompletedTask).ConfigureAwait(true);
        }

        async Task<(string accessToken, string errorMessage)> IAuthenticationService.RetrieveAccessTokenAsync(IPortalObject portalObject)
        {
            var (authenticator, reason) = GetAuthenticator(portalObject);
            // A cloud object with no associated authenticator comes back with a null authenticator
            // and an empty reason, so NoCloudConnected is supplied here.
            return authenticator is null
                ? (string.Empty, string.IsNullOrEmpty(reason) ? NoCloudConnected : reason)
                : await authenticator.RetrieveAccessTokenAsync().ConfigureAwait(true);
        }

        async Task IAuthenticationService.LogoutAsync(ICloudPortalObject cloudPortalObject)
        {
            var cloudAuthenticator = GetAuthenticatorForCloudCategory(cloudPortalObject);
            await (cloudAuthenticator?.LogoutAsync() ?? Task.CompletedTask).ConfigureAwait(false);
        }

        private static void UpdateSecurityProtocol()
        {
            // Only Windows version 6.0 matches. There, the process-wide protocol is set to TLS 1.2
            // alone, which applies to every later ServicePointManager-based connection.
            if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 0)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }
        }
    }
}
