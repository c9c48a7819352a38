/*
 * Decides whether a connection between a cloud portal object and a non-cloud portal object can be
 * made, and returns a success flag with an error message. The public interface method resolves
 * both ends through the lookup service, then the private overload runs its checks in a fixed
 * order: namespace id, access token, organization, namespace existence. The first check that fails
 * supplies the message, and exceptions are turned into messages rather than thrown to the caller.
 * All four services are injected through MEF's importing constructor.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using TelriRa.ValriTec.WarpPlugin.Exceptions;
using TelriRa.ValriTec.WarpPlugin.Services;
using TelriRa.ValriTec.WarpPlugin.Texts;
using TelriRa.ValriTec.WarpPlugin.Workspace;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.ValriTec.WarpPlugin.Connection
{
    [Export(typeof(ICloudConnectionValidator))]
    internal sealed class CloudConnectionValidator : ICloudConnectionValidator
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly INamespaceService _namespaceService;
        private readonly IOrganizationService _organizationService;
        private readonly IPortalObjectLookupService _portalObjectLookupService;

        [ImportingConstructor]
        public CloudConnectionValidator(
            IAuthenticationService authenticationService,
            INamespaceService namespaceService,
            IOrganizationService organizationService,
            IPortalObjectLookupService portalObjectLookupService)
        {
            _authenticationService = authenticationService;
            _namespaceService = namespaceService;
            _organizationService = organizationService;
            _portalObjectLookupService = portalObjectLookupService;
        }

        /// <summary>
        /// Validates whether a connection can be made by this plugin, and provides an error message
        /// if the connection cannot be made.
        /// </summary>
        /// <param name="connection">The connection to validate.</param>
        /// <returns>A tuple where the first item is true if connection is possible; otherwise, false. The second item
        /// is an error message if the connection cannot be made and is String.Empty if a connection can be made.</returns>
        async Task<(bool ConnectionIsPossible, string ErrorMessage)> ICloudConnectionValidator.ValidateAsync(IConnectionObject connection)
        {
            // The lookup returns the cloud and non-cloud ends of the connection as a pair; the
            // private overload deals with either one being missing.
            var (cloudPortalObject, nonCloudPortalObject) = _portalObjectLookupService.GetCloudAndNonCloudPortalObjects(connection);
            return await ValidateAsync(cloudPortalObject, nonCloudPortalObject);
        }

        private async Task<(bool, string)> ValidateAsync(ICloudPortalObject cloudPortalObject, IPortalObject nonCloudPortalObject)
        {
            // A missing end fails with an empty message, so the caller gets false but no reason.
            if (cloudPortalObject == null || nonCloudPortalObject == null)
            {
                return (false, string.Empty);
            }

            try
            {
                // A non-cloud namespace whose id is Guid.Empty needs no cloud checks, so the
                // connection is accepted without requesting a token.
                if (_namespaceService.GetNamespace(nonCloudPortalObject).Id.Equals(Guid.Empty))
                {
                    return (true, string.Empty);
                }

                (string namespaceName, string errorAccessTokens) = await _authenticationService.RetrieveAccessTokenAsync(cloudPortalObject);
                // An empty namespace name counts as a failed token request, and the token
                // service's error message is returned.
                if (!string.IsNullOrEmpty(namespaceName))
                {
                    (bool isOkayOrganization, string errorOrganization) = await _organizationService.ValidateCloudOrganizationAsync(namespaceName, cloudPortalObject);
                    if (isOkayOrganization)
                    {
                        (bool isOkayNamespace, string errorNamespace) = await _namespaceService.ValidateNamespaceExistsInValriTecAsync(cloudPortalObject, nonCloudPortalObject, namespaceName);
                        if (!isOkayNamespace)
                        {
                            return (false, errorNamespace);
                        }
                    }
                    else
                    {
                        return (false, errorOrganization);
                    }
                }
                else
                {
                    return (false, errorAccessTokens);
                }
            }
            catch (ValriTecException ex)
            {
                return (false, ex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception's message is inserted into the PluginTexts.ErrorPrefixText
                // format string.
                string errorMessage = string.Format(PluginTexts.ErrorPrefixText, ex.Message);
                return (false, errorMessage);
            }

            // Reached only after the token, organization and namespace checks have all passed.
            return (true, string.Empty);
        }
    }
}
