/*
 * Looks up the organizations that the access token's user belongs to and uses that list either to
 * check or to fill in the organization on a cloud portal object. Each lookup goes through an
 * organizations wrapper built for the object's API URI, and a progress display tracks the call
 * while it runs. Any error returned alongside the list becomes a ValriTecException. Validation
 * fails when the organization is unset, when the list is empty, or when the object's id is not in
 * the list. Filling in takes a single organization directly or asks the user to pick one of
 * several, and every result pairs a success flag with a message.
 */
namespace TelriRa.ValriTec.WarpPlugin.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using AutomationPortal.Api.Data;
    using Dtos;
    using ValriTecParameters.Services;
    using Exceptions;
    using Utilities;
    using Wrappers.AdminCenterClient;
    using Workspace.Services;
    using Workspace;
    using DialogResults;
    using AutomationPortal.Api.Progress;
    using TelriRa.Common.Messages;
    using Texts;

    /// <summary>
    /// Every dependency is wrapped in Lazy, so none of them is resolved until one of the methods
    /// first uses it.
    /// </summary>
    [Export(typeof(IOrganizationService))]
    public sealed class OrganizationService : IOrganizationService
    {
        private readonly Lazy<IAdminCenterClientApiProvider<IAdminCenterClientOrganizationsWrapper>> organizationsWrapperProvider;
        private readonly Lazy<ISelectOrganizationService> selectOrganizationService;
        private readonly Lazy<IPortalObjectLookupService> portalObjectLookupService;
        private readonly Lazy<IValriTecParametersService> valriTecParametersService;
        private readonly Lazy<IMessageService> messageService;
        private readonly Lazy<IProgressService> progressService;

        [ImportingConstructor]
        public OrganizationService(
            Lazy<IAdminCenterClientApiProvider<IAdminCenterClientOrganizationsWrapper>> organizationsWrapperProvider,
            Lazy<ISelectOrganizationService> selectOrganizationService,
            Lazy<IPortalObjectLookupService> portalObjectLookupService,
            Lazy<IValriTecParametersService> valriTecParametersService,
            Lazy<IMessageService> messageService,
            Lazy<IProgressService> progressService)
        {
            Assert.IsNotNull(new object[]
            {
                organizationsWrapperProvider,
                selectOrganizationService,
                portalObjectLookupService,
                valriTecParametersService,
                messageService,
                progressService
            });

            this.organizationsWrapperProvider = organizationsWrapperProvider;
            this.selectOrganizationService = selectOrganizationService;
            this.portalObjectLookupService = portalObjectLookupService;
            this.valriTecParametersService = valriTecParametersService;
            this.messageService = messageService;
            this.progressService = progressService;
        }

        /// <summary>
        /// Shared by both ValidateCloudOrganizationAsync overloads, so they apply the same checks
        /// in the same order.
        /// </summary>
        private async Task<(bool success, string failedMessage)> ValidateOrganization(
            string accessToken,
            ICloudPortalObject cloudPortalObject)
        {
            // An unset organization, or one whose id is Guid.Empty, fails with an empty message
            // and makes no remote call.
            if (cloudPortalObject?.Organization == null ||
                cloudPortalObject.Organization.Id == Guid.Empty)
            {
                return (false, string.Empty);
            }

            var apiUri = this.valriTecParametersService.Value
                .GetApiUri(cloudPortalObject);

            // The cast is required because the retrieval method is an explicit interface
            // implementation. A ValriTecException thrown during retrieval is not caught here and
            // reaches the caller.
            var organizations = (await ((IOrganizationService)this).RetrieveCloudOrganizationsAsync(apiUri, accessToken))
                .ToList();

            if (!organizations.Any())
            {
                return (false, PluginTexts.NoUserOrganization);
            }

            // For example, if the list holds organizations with ids A and B and the object's id is
            // C, every comparison is unequal and All returns true. The message then names the
            // object's organization, or uses an empty name when that is null.
            if (organizations.All(organization => organization.Id != cloudPortalObject.Organization.Id))
            {
                string failedMessage = string.Format(
                    PluginTexts.NoOrganizationAccess,
                    cloudPortalObject.Organization?.Name ?? string.Empty);

                return (false, failedMessage);
            }

            return (true, string.Empty);
        }

        async Task<System.Collections.Generic.IEnumerable<OrganizationDto>> IOrganizationService.RetrieveCloudOrganizationsAsync(
            Uri apiUri,
            string accessToken)
        {
            // The request task is started before ShowProgress so that the progress display can
            // track the running task.
            var retrieveOrganizationsTask = this.organizationsWrapperProvider.Value
                .Provide(apiUri)
                .GetAsync(accessToken);

            this.progressService.Value.ShowProgress(
                new ProgressInformation(
                    PluginTexts.SelectOrganizationTitle,
                    PluginTexts.SelectOrganizationProgress,
                    PluginTexts.RetrieveCloudOrganizationsFailed,
                    retrieveOrganizationsTask,
                    true));

            // After this await the task has completed, so reading Result below does not block.
            await retrieveOrganizationsTask;

            // Item2 carries the errors returned with the list. Because the first error throws, a
            // response with two errors reports only the first one.
            var errors = retrieveOrganizationsTask.Result.Item2.ToList();
            foreach (var error in errors)
            {
                throw new ValriTecException(string.Format(
                    PluginTexts.RetrieveCloudOrganizationsFailed,
                    error));
            }

            // Item1 is the organization list, which is only returned when no errors came back.
            return await Task.FromResult(retrieveOrganizationsTask.Result.Item1);
        }

        async Task<(bool success, string failedMessage)> IOrganizationService.ValidateCloudOrganizationAsync(
            string accessToken,
            IPortalObject portalObject)
        {
            // If the lookup yields null, ValidateOrganization reports failure with an empty
            // message.
            var cloudPortalObject = this.portalObjectLookupService.Value
                .GetCloudPortalObject(portalObject);

            return await this.ValidateOrganization(accessToken, cloudPortalObject);
        }

        Task<(bool success, string failedMessage)> IOrganizationService.ValidateCloudOrganizationAsync(
            string accessToken,
            ICloudPortalObject cloudPortalObject) => this.ValidateOrganization(accessToken, cloudPortalObject);

        async Task<(bool success, string failedMessage)> IOrganizationService.FillInCloudOrganizationAsync(
            string accessToken,
            ICloudPortalObject cloudPortalObject)
        {
            // A null object, or one whose organization already has a non-empty id, is left
            // unchanged and returns failure with an empty message.
            if (cloudPortalObject == null ||
                (cloudPortalObject.Organization != null && cloudPortalObject.Organization.Id != Guid.Empty))
            {
                return (false, string.Empty);
            }

            var apiUri = this.valriTecParametersService.Value
                .GetApiUri(cloudPortalObject);

            List<OrganizationDto> organizations;
            try
            {
                organizations = (await ((IOrganizationService)this).RetrieveCloudOrganizationsAsync(apiUri, accessToken))
                    .ToList();
            }
            catch (ValriTecException exception)
            {
                return (false, exception.Message);
            }

            if (!organizations.Any())
            {
                return (false, PluginTexts.NoUserOrganization);
            }

            // A list of exactly one organization is assigned without a dialog. An empty list has
            // already returned above, so only counts above one reach the selection dialog.
            if (organizations.Count == 1)
            {
                cloudPortalObject.Organization = organizations[0];
            }
            else if (organizations.Count > 1)
            {
                var selectOrganizationResult = await this.selectOrganizationService.Value
                    .SelectOrganizationAsync(organizations);

                // If the dialog does not return a positive result, an error is logged, the
                // organization stays unset, and the same text is returned as the failure message.
                if (!selectOrganizationResult.DialogResult)
                {
                    this.messageService.Value.AddMessage(PluginTexts.SelectOrganizationFailed, LogLevel.Error);
                    return (false, PluginTexts.SelectOrganizationFailed);
                }

                cloudPortalObject.Organization = selectOrganizationResult.SelectedItem;
            }

            return (true, string.Empty);
        }
    }
}
