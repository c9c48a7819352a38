/*
 * Exported through MEF, this mutator reacts to lifecycle events of cloud portal objects and
 * ignores all other objects. When an object has been created, it authorizes it in two steps. First
 * it gets an access token from the authentication service, then it hands that token to the
 * organization service to fill in the object's cloud organization. A failure in either step raises
 * a critical notification and yields false. On load it only initializes the authenticator, and the
 * remaining events complete at once.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using TelriRa.ValriTec.WarpPlugin.Services;
using TelriRa.ValriTec.WarpPlugin.Utilities;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Workspace;
using TelriRa.AutomationPortal.Api.Issues;
using TelriRa.AutomationPortal.Api.Notifications;
using System;
using TelriRa.ValriTec.WarpPlugin.Texts;

namespace TelriRa.ValriTec.WarpPlugin.Workspace
{
    [Export(typeof(IPortalObjectMutator))]
    internal sealed class CloudPortalObjectMutator : IPortalObjectMutator
    {
        /// <summary>
        /// Lazy wrappers defer building each service until its Value is first read, so creating the
        /// mutator does not create the services.
        /// </summary>
        private readonly Lazy<IAuthenticationService> _authenticationService;
        private readonly Lazy<IOrganizationService> _organizationService;
        private readonly Lazy<INotificationsService> _notificationsService;

        [ImportingConstructor]
        public CloudPortalObjectMutator(Lazy<IAuthenticationService> authenticationService,
                                        Lazy<IOrganizationService> organizationService,
                                        Lazy<INotificationsService> notificationsService)
        {
            Assert.IsNotNull(authenticationService, organizationService, notificationsService);

            _notificationsService = notificationsService;
            _authenticationService = authenticationService;
            _organizationService = organizationService;
        }

        public bool Supports(IPortalObject portalObject)
        {
            return portalObject is ICloudPortalObject;
        }

        /// <summary>
        /// Appends the troubleshooting help on a new line and raises a critical issue, under the
        /// cloud error header, against the given portal object.
        /// </summary>
        private void Notification(IPortalObject portalObject, string message)
        {
            message = message + Environment.NewLine + PluginTexts.TroubleshootingHelp;
            _notificationsService.Value.Notify(portalObject, PluginTexts.CloudErrorHeader, message, IssueType.Critical);
        }

        #region IPortalObjectMutator compliance
        Task IPortalObjectMutator.MutateOnCreateAsync(IPortalObject portalObject)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The returned bool is Authorize's result: false for non-cloud objects, a missing token or
        /// a failed organization fill.
        /// </summary>
        Task<bool> IPortalObjectMutator.MutateOnCreatedAsync(IPortalObject portalObject) => Authorize(portalObject);

        async Task IPortalObjectMutator.MutateOnLoadAsync(IPortalObject portalObject)
        {
            // Objects that are not cloud objects are skipped without any notification.
            if(portalObject is ICloudPortalObject cloudPortalObject)
            {
                await _authenticationService.Value.InitializeAuthenticatorOnLoadAsync(cloudPortalObject);
            }
        }

        Task IPortalObjectMutator.MutateOnPasteAsync(IPortalObject portalObject)
        {
            return Task.CompletedTask;
        }

        Task IPortalObjectMutator.MutateOnImportAsync(IPortalObject portalObject)
        {
            return Task.CompletedTask;
        }

        Task IPortalObjectMutator.MutateOnVersionChangeAsync(IPortalObject portalObject, bool preVersionChange)
        {
            return Task.CompletedTask;
        }
        #endregion

        /// <summary>
        /// The order of steps is fixed because the token from the first call is the input of the
        /// second. For example, an empty token notifies with authorizationError and returns false
        /// before the organization service is ever called.
        /// </summary>
        private async Task<bool> Authorize(IPortalObject portalObject)
        {
            if (!(portalObject is ICloudPortalObject cloudPortalObject))
            {
               return false; 
            }

            (var accessToken, var authorizationError) = await _authenticationService.Value.RetrieveAccessTokenAsync(portalObject);
            // A null or empty token both count as failure; the error text returned by the same
            // call is shown.
            if (string.IsNullOrEmpty(accessToken))
            {
                Notification(portalObject, authorizationError);
                return false;
            }

            (var success, var deviceAuthorizationError) = await _organizationService.Value.FillInCloudOrganizationAsync(accessToken, cloudPortalObject);
            // On failure the notification carries the organization service's error, and the same
            // success flag is returned in both cases.
            if (!success)
            {
                Notification(cloudPortalObject, deviceAuthorizationError);
            }
            return success;
        }
    }
}
