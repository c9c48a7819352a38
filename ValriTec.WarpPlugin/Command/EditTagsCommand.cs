/*
 * Runs a chain of checks before opening the cloud portal's Tags tab for a portal object's
 * namespace. It fetches an access token, confirms a cloud organization is selected, resolves the
 * linked cloud object and confirms the namespace exists there, then asks the browser service to
 * open the tab filtered by that namespace. The first failed step posts an error notification and
 * stops the chain. Exceptions raised anywhere in the chain are caught and reported through the
 * same notification helper.
 */
namespace TelriRa.ValriTec.WarpPlugin.Command
{
    using System;
    using System.Threading.Tasks;
    using TelriRa.ValriTec.WarpPlugin.Exceptions;
    using TelriRa.ValriTec.WarpPlugin.Services;
    using TelriRa.ValriTec.WarpPlugin.Texts;
    using TelriRa.ValriTec.WarpPlugin.Utilities;
    using TelriRa.ValriTec.WarpPlugin.Workspace;
    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Issues;
    using TelriRa.AutomationPortal.Api.Notifications;

    /// <summary>
    /// Opens the Tags tab in the ValriTec Cloud Portal.
    /// </summary>
    public sealed class EditTagsCommand : NamespaceListenerCommandBase
    {
        public const string CommandName = nameof(EditTagsCommand);

        /// <summary>
        /// Each service is wrapped in Lazy, so it need not be created until its Value is first
        /// read, and a run that stops at the token step never reads the later ones.
        /// </summary>
        private readonly Lazy<IAuthenticationService> authenticationService;
        private readonly Lazy<IOrganizationService> organizationService;
        private readonly Lazy<INamespaceService> namespaceService;
        private readonly Lazy<IPortalObjectLookupService> portalObjectLookupService;
        private readonly Lazy<INotificationsService> notificationsService;
        private readonly Lazy<IValriTecBrowserService> valriTecBrowserService;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditTagsCommand"/> class.
        /// </summary>
        /// <param name="authenticationService">Authentication service.</param>
        /// <param name="organizationService">Organization service.</param>
        /// <param name="namespaceService">Namespace service.</param>
        /// <param name="portalObjectLookupService">Portal object lookup service.</param>
        /// <param name="notificationsService">Notifications service.</param>
        /// <param name="valriTecBrowserService">ValriTec browser service.</param>
        public EditTagsCommand(
            Lazy<IAuthenticationService> authenticationService,
            Lazy<IOrganizationService> organizationService,
            Lazy<INamespaceService> namespaceService,
            Lazy<IPortalObjectLookupService> portalObjectLookupService,
            Lazy<INotificationsService> notificationsService,
            Lazy<IValriTecBrowserService> valriTecBrowserService)
            : base(namespaceService)
        {
            // All six wrappers are null-checked before any is stored; namespaceService has already
            // been handed to the base constructor, which runs before this body.
            Assert.IsNotNull(authenticationService, organizationService,
                namespaceService, portalObjectLookupService,
                notificationsService, valriTecBrowserService);
            this.authenticationService = authenticationService;
            this.organizationService = organizationService;
            this.namespaceService = namespaceService;
            this.portalObjectLookupService = portalObjectLookupService;
            this.notificationsService = notificationsService;
            this.valriTecBrowserService = valriTecBrowserService;
        }

        /// <summary>
        /// Appends the troubleshooting help on a new line and posts the result as an error against
        /// the given object under the Edit Tags header; every failure path below ends here.
        /// </summary>
        private void HandleErrorMessageAndNotification(IPortalObject ixPortalObject,
            string errorMessage)
        {
            errorMessage = errorMessage + Environment.NewLine +
                PluginTexts.TroubleshootingHelp;
            this.notificationsService.Value.Notify(ixPortalObject,
                PluginTexts.EditTagsErrorHeader,
                errorMessage,
                IssueType.Error);
        }

        /// <inheritdoc/>
        protected override async Task ExecuteCommand(IPortalObject ixPortalObject)
        {
            try
            {
                // ConfigureAwait(true) resumes on the captured context, so the later notification
                // and browser calls run where the command started; the returned message is only
                // used when the token is null or empty.
                var (accessToken, errorMessage) = await this.authenticationService.Value
                    .RetrieveAccessTokenAsync(ixPortalObject)
                    .ConfigureAwait(true);

                if (string.IsNullOrEmpty(accessToken))
                {
                    HandleErrorMessageAndNotification(ixPortalObject, errorMessage);
                    return;
                }

                // Item1 of the returned tuple says whether an organization is selected, and Item2
                // holds the message shown when it is not.
                var isOrganizationSelected = await this.organizationService.Value
                    .ValidateCloudOrganizationAsync(accessToken, ixPortalObject)
                    .ConfigureAwait(true);

                if (!isOrganizationSelected.Item1)
                {
                    HandleErrorMessageAndNotification(ixPortalObject,
                        isOrganizationSelected.Item2);
                    return;
                }

                // The cloud object is looked up only after the organization check passes, and it
                // goes with the token to both the namespace check and the browser call.
                var cloudPortalObject = this.portalObjectLookupService.Value
                    .GetCloudPortalObject(ixPortalObject);
                var isNamespaceSelected = await this.namespaceService.Value
                    .ValidateNamespaceExistsInValriTecAsync(
                    cloudPortalObject, ixPortalObject, accessToken)
                    .ConfigureAwait(true);

                if (!isNamespaceSelected.Item1)
                {
                    HandleErrorMessageAndNotification(ixPortalObject,
                        isNamespaceSelected.Item2);
                    return;
                }

                this.valriTecBrowserService.Value
                    .OpenExternalValriTecCloudTagsTabFilteredByNamespace(
                    cloudPortalObject, ixPortalObject, accessToken);
            }
            catch (ValriTecException exception)
            {
                // ValriTecException is caught before the general handler, so its message is shown
                // as is, without the error prefix.
                HandleErrorMessageAndNotification(ixPortalObject,
                    exception.Message);
            }
            catch (Exception exception)
            {
                // The exception message fills the placeholder in ErrorPrefixText; the
                // troubleshooting help is then added by the helper.
                string errorMessage = string.Format(
                    PluginTexts.ErrorPrefixText, exception.Message);
                HandleErrorMessageAndNotification(ixPortalObject,
                    errorMessage);
            }
        }
    }
}
