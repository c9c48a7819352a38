namespace TelriRa.ValriTec.WarpPlugin.Command
{
    using TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Services;
    using TelriRa.ValriTec.WarpPlugin.Dtos;
    using TelriRa.ValriTec.WarpPlugin.Exceptions;
    using TelriRa.ValriTec.WarpPlugin.Extensions;
    using TelriRa.ValriTec.WarpPlugin.Helpers;
    using TelriRa.ValriTec.WarpPlugin.Services;
    using TelriRa.ValriTec.WarpPlugin.Texts;
    using TelriRa.ValriTec.WarpPlugin.Utilities;
    using TelriRa.ValriTec.WarpPlugin.Workspace;
    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Notifications;
    using TelriRa.AutomationPortal.Api.Project;
    using TelriRa.AutomationPortal.Api.Progress;
    using TelriRa.AutomationPortal.Api.Issues;
    using TelriRa.Common.Messages;
    using IoT.TelemetrySelector.Entrypoints;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using TelriRa.AutomationPortal.Api.Archive;
    using IoT.TelemetrySelector.DTOs;

    /// <summary>
    /// Adds tags from the connected portal object to the cloud.
    /// </summary>
    [Serializable]
    public sealed class AddTagsCommand : ICommand
    {
        public const string CommandName = nameof(AddTagsCommand);

        /// <summary>
        /// Service for generating cloud configurations.
        /// </summary>
        private readonly Lazy<IIxCloudService> m_IxCloudService;

        /// <summary>
        /// Service for reading and writing cloud tags.
        /// </summary>
        private readonly Lazy<ICloudTagService> m_CloudTagService;

        /// <summary>
        /// Service for cloud authentication.
        /// </summary>
        private readonly Lazy<IAuthenticationService> m_AuthenticationService;

        /// <summary>
        /// Service for cloud portal organization properties.
        /// </summary>
        private readonly Lazy<IOrganizationService> m_OrganizationService;

        /// <summary>
        /// Service for cloud portal namespace properties.
        /// </summary>
        private readonly Lazy<INamespaceService> m_NamespaceService;

        /// <summary>
        /// Service for retrieving portal objects.
        /// </summary>
        private readonly Lazy<IPortalObjectLookupService> m_PortalObjectLookupService;

        /// <summary>
        /// Service for the telemetry selector. 
        /// </summary>
        private readonly Lazy<ITelemetrySelectorServiceWrapper> m_TelemetrySelectorServiceWrapper;

        /// <summary>
        /// Service for showing notifications.
        /// </summary>
        private readonly Lazy<INotificationsService> m_NotificationsService;

        /// <summary>
        /// Service for launching the external browser, i.e. ValriTec.
        /// </summary>
        private readonly Lazy<IValriTecBrowserService> m_ValriTecBrowserService;

        /// <summary>
        /// Service for manipulating parameters concerning the ValriTec parameters.
        /// </summary>
        private readonly Lazy<IValriTecParametersService> m_ValriTecParametersService;

        /// <summary>
        /// Provides message boxes for this plugin.
        /// </summary>
        private readonly Lazy<IMessageService> m_MessageService;

        /// <summary>
        /// Service that shows progress on portal objects.
        /// </summary>
        private readonly Lazy<IProgressService> m_ProgressService;

        /// <summary>
        /// Service for message boxes.
        /// </summary>
        private readonly Lazy<IPortalMessageBoxService> m_MessageBoxService;

        /// <summary>
        /// Provides operations for the current project.
        /// </summary>
        private readonly Lazy<IProjectOperationsService> m_ProjectOperationsService;

        /// <summary>
        /// Provides operations for restore points.
        /// </summary>
        private readonly Lazy<IRestorePointService> m_RestorePointService;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddTagsCommand"/> class.
        /// </summary>
        /// <param name="ixCloudService">Service for generating iX Cloud configuration.</param>
        /// <param name="cloudTagService">Service for reading and writing cloud configuration.</param>
        /// <param name="authenticationService">Service for authenticating against the cloud.</param>
        /// <param name="organizationService">Service for retrieving and setting cloud organization properties.</param>
        /// <param name="namespaceService">Service for retrieving and setting cloud namespace properties.</param>
        /// <param name="portalObjectLookupService">Service for looking up portal objects.</param>
        /// <param name="telemetrySelectorServiceWrapper">Service for the telemetry selector. </param>
        /// <param name="notificationsService">The notification service.</param>
        /// <param name="valriTecBrowserService">Service for launching the external browser, i.e. ValriTec.</param>
        /// <param name="valriTecParametersService">Service for accessing the ValriTec parameters.</param>
        /// <param name="messageService">Provides notification for events and errors.</param>
        /// <param name="progressService">Service used to show progress.</param>
        /// <param name="messageBoxService">Service for message boxes.</param>
        /// <param name="projectOperationsService">Provides operations for the current project.</param>
        /// <param name="restorePointService">Provides operations for restore points.</param>
        public AddTagsCommand(
            Lazy<IIxCloudService> ixCloudService,
            Lazy<ICloudTagService> cloudTagService,
            Lazy<IAuthenticationService> authenticationService,
            Lazy<IOrganizationService> organizationService,
            Lazy<INamespaceService> namespaceService,
            Lazy<IPortalObjectLookupService> portalObjectLookupService,
            Lazy<ITelemetrySelectorServiceWrapper> telemetrySelectorServiceWrapper,
            Lazy<INotificationsService> notificationsService,
            Lazy<IValriTecBrowserService> valriTecBrowserService,
            Lazy<IValriTecParametersService> valriTecParametersService,
            Lazy<IMessageService> messageService,
            Lazy<IProgressService> progressService,
            Lazy<IPortalMessageBoxService> messageBoxService,
            Lazy<IProjectOperationsService> projectOperationsService,
            Lazy<IRestorePointService> restorePointService)
        {
            // Every dependency is required. They are Lazy so that each service is resolved only
            // when the command first uses it.
            Assert.IsNotNull(
                ixCloudService,
                cloudTagService,
                authenticationService,
                organizationService,
                namespaceService,
                portalObjectLookupService,
                telemetrySelectorServiceWrapper,
                notificationsService,
                valriTecBrowserService,
                valriTecParametersService,
                messageService,
                progressService,
                messageBoxService, 
                projectOperationsService,
                restorePointService);

            m_IxCloudService = ixCloudService;
            m_CloudTagService = cloudTagService;
            m_AuthenticationService = authenticationService;
            m_OrganizationService = organizationService;
            m_NamespaceService = namespaceService;
            m_PortalObjectLookupService = portalObjectLookupService;
            m_TelemetrySelectorServiceWrapper = telemetrySelectorServiceWrapper;
            m_NotificationsService = notificationsService;
            m_ValriTecBrowserService = valriTecBrowserService;
            m_ValriTecParametersService = valriTecParametersService;
            m_MessageService = messageService;
            m_ProgressService = progressService;
            m_MessageBoxService = messageBoxService;
            m_ProjectOperationsService = projectOperationsService;
            m_RestorePointService = restorePointService;
        }

        /// <inheritdoc/>
        event EventHandler ICommand.CanExecuteChanged
        {
            // CanExecuteChanged is never raised, so CanExecute is evaluated again only when the
            // host asks.
            add { }
            remove { }
        }

        /// <inheritdoc/>
        bool ICommand.CanExecute(object parameter) => (parameter as IPortalObject)?.IsCloudEnabled() ?? false;

        /// <inheritdoc/>
        async void ICommand.Execute(object parameter)
        {
            // Execute is async void, so exceptions cannot reach the caller; every failure is
            // caught below and shown as a notification.
            try
            {
                if (parameter is IPortalObject portalObject)
                {
                    // Item1 is the access token and Item2 the error message. An empty token means
                    // authentication failed, and the message is shown instead.
                    var accessTokenResult = await m_AuthenticationService.Value.RetrieveAccessTokenAsync(portalObject);
                    var errorMessage = accessTokenResult.Item2;
                    var accessToken = accessTokenResult.Item1;

                    if (!string.IsNullOrEmpty(accessToken))
                    {
                        var cloudPortalObject = m_PortalObjectLookupService.Value.GetCloudPortalObject(portalObject);
                        if (cloudPortalObject == null)
                        {
                            ShowError(portalObject, PluginTexts.NoCloudConnected);
                            return;
                        }

                        // Item1 says whether the organization is valid; Item2 holds the reason
                        // when it is not.
                        var validateCloudOrganizationResult = await m_OrganizationService.Value.ValidateCloudOrganizationAsync(accessToken, portalObject);
                        if (!validateCloudOrganizationResult.Item1)
                        {
                            ShowError(portalObject, validateCloudOrganizationResult.Item2);
                            return;
                        }

                        var telemetrySelectorResult = await GetSelectedTelemetryTags(accessToken, cloudPortalObject, portalObject);
                        // Null means the problem was already reported inside
                        // GetSelectedTelemetryTags. A false DialogResult means the user cancelled
                        // the selector. Both cases end quietly.
                        if (telemetrySelectorResult is null || telemetrySelectorResult.DialogResult == false)
                        {
                            return;
                        }

                        // Null here only means the user declined to create a namespace for a
                        // locked device.
                        var telemetryNamespace = await GetNamespace(accessToken, cloudPortalObject, portalObject, telemetrySelectorResult);
                        if (telemetryNamespace == null)
                        {
                            return;
                        }

                        var cloudTagsToWrite = GetCloudTagsToWrite(telemetrySelectorResult);

                        var apiUri = m_ValriTecParametersService.Value.GetApiUri(cloudPortalObject);
                        // The upload task starts before ShowProgress so the progress display can
                        // track it; it is awaited afterwards.
                        var addNewCloudTagsTask = AddNewCloudTags(
                            portalObject,
                            apiUri,
                            accessToken,
                            cloudPortalObject.Organization.Id,
                            telemetryNamespace,
                            cloudTagsToWrite);

                        m_ProgressService.Value.ShowProgress(
                            new ProgressInformation(
                                title: PluginTexts.AddTagsContextMenuItemHeader,
                                description: PluginTexts.UploadCloudTagsProgress,
                                errorMessage: PluginTexts.UploadCloudTagsFailed,
                                task: addNewCloudTagsTask,
                                showMessages: true));

                        var updatedAllTags = await addNewCloudTagsTask;
                        // False means the upload failed and AddNewCloudTags has already shown the
                        // error.
                        if (updatedAllTags == false)
                        {
                            return;
                        }

                        m_ValriTecBrowserService.Value.OpenExternalValriTecCloudTagsTabFilteredByNamespace(cloudPortalObject, portalObject, accessToken);
                        // The count reported is the number of enabled and selected tags that were
                        // uploaded.
                        m_MessageService.Value.AddMessage(string.Format(PluginTexts.UploadNewTagsSuccess, cloudTagsToWrite.Count), LogLevel.Success);
                    }
                    else
                    {
                        ShowError(portalObject, errorMessage);
                    }
                }
            }
            catch (ValriTecException aex)
            {
                ShowError(parameter as IPortalObject, aex.Message);
            }
            catch (Exception ex)
            {
                var message = string.Format(PluginTexts.ErrorPrefixText, ex.Message);
                ShowError(parameter as IPortalObject, message);
            }
        }

        /// <summary>
        /// Gets selected tags for the device.
        /// </summary>
        /// <param name="accessToken">The token used to authenticate against the cloud.</param>
        /// <param name="portalObject">The portal object to get the tags for.</param>
        /// <param name="parameter">The portal object that the command should execute on parameter.</param>
        /// <returns>Selected telemetry tags.</returns>
        private async Task<TelemetrySelectorResult> GetSelectedTelemetryTags(
            string accessToken,
            ICloudPortalObject portalObject,
            IPortalObject parameter)
        {
            // Makes two progress-tracked fetches, the organization's namespaces and then the
            // merged tag list for the device's current namespace, and opens the selector with
            // both.
            var apiUri = m_ValriTecParametersService.Value.GetApiUri(portalObject);

            var retrieveCloudNamespacesTask = m_NamespaceService.Value.RetrieveCloudNamespacesAsync(
                apiUri,
                accessToken,
                portalObject.Organization.Id);

            m_ProgressService.Value.ShowProgress(
                new ProgressInformation(
                    title: PluginTexts.NamespaceName,
                    description: PluginTexts.NamespaceNameProgress,
                    errorMessage: PluginTexts.RetrieveCloudNamespacesFailed,
                    task: retrieveCloudNamespacesTask,
                    showMessages: true));

            // If the namespace fetch fails, the exception reaches Execute's handlers. If the tag
            // fetch fails, it returns null instead.
            var namespaces = await retrieveCloudNamespacesTask;

            var telemetryNamespaces = namespaces.Select(ns => new IoT.TelemetrySelector.DTOs.TelemetryNamespace()
                {
                    Id = ns.Id,
                    Name = ns.Name
                })
                .ToList();

            // The namespace stored on the device becomes the selector's initial choice. Guid.Empty
            // stands for no namespace yet.
            var selectedNamespace = m_NamespaceService.Value.GetNamespace(parameter);
            var initialNamespace = new IoT.TelemetrySelector.DTOs.TelemetryNamespace()
            {
                Id = selectedNamespace.Id,
                Name = selectedNamespace.Name
            };

            var getCloudTagsTask = GetTagViewModels(parameter, apiUri, accessToken, initialNamespace.Id);

            m_ProgressService.Value.ShowProgress(
                new ProgressInformation(
                    title: PluginTexts.AddTagsContextMenuItemHeader,
                    description: PluginTexts.AddTagsProgress,
                    errorMessage: PluginTexts.UploadCloudTagsFailed,
                    task: getCloudTagsTask,
                    showMessages: true));

            var telemetryItems = await getCloudTagsTask;

            // Null means GetTagViewModels has already shown an error or warning.
            if (telemetryItems is null)
            {
                return null;
            }

            var telemetryItemList = telemetryItems.ToList();

            // With no tags at all, the user gets a warning and the selector is not opened.
            if (!HasTelemetryItems(parameter, telemetryItemList))
            {
                return null;
            }

            return await m_TelemetrySelectorServiceWrapper.Value.GetSelectedTelemetryItems(
                telemetryItemList,
                telemetryNamespaces,
                initialNamespace);
        }

        /// <summary>
        /// Checks that there are telemetry items to choose from and notifies the user otherwise.
        /// </summary>
        /// <param name="portalObject">The portal object that the command should execute on.</param>
        /// <param name="telemetryItems">The telemetry items.</param>
        /// <returns>True if there is at least one telemetry item.</returns>
        private bool HasTelemetryItems(
            IPortalObject portalObject,
            IEnumerable<IoT.TelemetrySelector.ViewModels.TelemetryItemViewModel> telemetryItems)
        {
            if (telemetryItems.Any())
            {
                return true;
            }

            ShowWarning(portalObject, PluginTexts.NoTagsMessage);
            return false;
        }

        /// <summary>
        /// Gets cloud tags to write to the cloud.
        /// </summary>
        /// <param name="selectedViewModels">Selected tags in telemetry selector.</param>
        /// <returns>New list of cloud tags to write.</returns>
        private static IList<CloudTagDto> GetCloudTagsToWrite(TelemetrySelectorResult selectedViewModels)
        {
            // Only items that are both enabled and selected are uploaded; any other entry in
            // SelectedTelemetryItems is dropped.
            return selectedViewModels.SelectedTelemetryItems
                .Where(viewModel => viewModel.IsEnabled && viewModel.IsSelected)
                .Select(viewModel => new CloudTagDto()
                {
                    Name = viewModel.Name,
                    Id = viewModel.Id
                })
                .ToList();
        }

        /// <summary>
        /// Returns a list view models of cloud tags.
        /// </summary>
        /// <param name="portalObject">The portal object that the command should execute on.</param>
        /// <param name="apiUri">The API URI of the devices cloud configuration.</param>
        /// <param name="accessToken">Access token for the cloud.</param>
        /// <param name="namespaceId">The selected namespace id.</param>
        /// <returns>List view models of cloud tags.</returns>
        private async Task<IEnumerable<IoT.TelemetrySelector.ViewModels.TelemetryItemViewModel>> GetTagViewModels(
            IPortalObject portalObject,
            Uri apiUri,
            string accessToken,
            Guid namespaceId)
        {
            IEnumerable<CloudTagDto> cloudTagsCurrentlyInCloudConfig;
            // With Guid.Empty there is no cloud namespace to read, so only the device's own tags
            // are offered.
            if (namespaceId != Guid.Empty)
            {
                // Only ValriTecException is handled here; any other exception from the retrieval
                // propagates to Execute.
                try
                {
                    cloudTagsCurrentlyInCloudConfig = await m_CloudTagService.Value.RetrieveCloudTagsAsync(apiUri, accessToken, namespaceId);
                }
                catch (ValriTecException aex)
                {
                    ShowError(portalObject, aex.Message);
                    return null;
                }
            }
            else
            {
                cloudTagsCurrentlyInCloudConfig = Enumerable.Empty<CloudTagDto>();
            }

            try
            {
                return await MergeWithIxTags(cloudTagsCurrentlyInCloudConfig, portalObject);
            }
            catch (FileNotFoundException)
            {
                // A FileNotFoundException from reading the device tags is reported as a warning
                // telling the user to generate first.
                ShowWarning(portalObject, PluginTexts.MustGenerateMessage);
            }
            catch
            {
                // Any other merge failure ends with a generic error and a null result.
                ShowError(portalObject, PluginTexts.ValvilioExtensionError);
            }

            return null;
        }

        /// <summary>
        /// Merges the cloud tags with the tags of the iX device.
        /// </summary>
        /// <param name="cloudTagsCurrentlyInCloudConfig">The cloud tags currently in the cloud.</param>
        /// <param name="portalObject">The portal object that the command should execute on.</param>
        /// <returns>List view models of the merged tags.</returns>
        private async Task<List<IoT.TelemetrySelector.ViewModels.TelemetryItemViewModel>> MergeWithIxTags(
            IEnumerable<CloudTagDto> cloudTagsCurrentlyInCloudConfig,
            IPortalObject portalObject)
        {
            var cloudTagsFromIoXDevice = await m_IxCloudService.Value.GetIxTags(portalObject);
            return CloudConfigurationHelper.Merge(cloudTagsCurrentlyInCloudConfig, cloudTagsFromIoXDevice).ToList();
        }

        /// <summary>
        /// Writes cloud tags to cloud.
        /// </summary>
        /// <param name="portalObject">The portal object which cloud tags to add to.</param>
        /// <param name="apiUri">The API URI to connect to the cloud.</param>
        /// <param name="accessToken">Access token for the cloud.</param>
        /// <param name="organizationId">Organization id in the cloud.</param>
        /// <param name="availableNamespace">Namespace to upload cloud tags to.</param>
        /// <param name="telemetryItems">Telemetry items to write to the cloud.</param>
        /// <returns>True if the operation went well or false if the upload failed.</returns>
        private async Task<bool> AddNewCloudTags(
            IPortalObject portalObject,
            Uri apiUri,
            string accessToken,
            Guid organizationId,
            TelriRa.ValriTec.WarpPlugin.Dtos.CloudNamespaceDto availableNamespace,
            IList<CloudTagDto> telemetryItems)
        {
            // The upload sends the device description with the chosen tags attached as its cloud
            // tags.
            var cloudDevice = CloudDeviceDtoFactory.MakeCloudDeviceDto(portalObject);
            cloudDevice.CloudTags = telemetryItems.ToArray();

            try
            {
                await m_CloudTagService.Value.UploadCloudTagsAsync(apiUri, accessToken, cloudDevice, organizationId, availableNamespace);
            }
            catch (ValriTecException aex)
            {
                ShowError(portalObject, aex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the namespace in the cloud where to upload cloud tags.
        /// </summary>
        /// <param name="accessToken">Token for authenticating against the cloud.</param>
        /// <param name="cloudPortalObject">The portal object representing the device in the cloud.</param>
        /// <param name="parameter">The portal object that the command should execute on.</param>
        /// <param name="telemetrySelectorResult">Result from telemetry selector.</param>
        /// <returns>The telemetry namespace where to upload cloud tags.</returns>
        private async Task<TelriRa.ValriTec.WarpPlugin.Dtos.CloudNamespaceDto> GetNamespace(
            string accessToken,
            ICloudPortalObject cloudPortalObject,
            IPortalObject parameter,
            TelemetrySelectorResult telemetrySelectorResult)
        {
            var selectedNamespace = new TelriRa.ValriTec.WarpPlugin.Dtos.CloudNamespaceDto()
            {
                Id = telemetrySelectorResult.TelemetryNamespace.Id,
                Name = telemetrySelectorResult.TelemetryNamespace.Name
            };

            // A non-empty Id is an existing cloud namespace and is used as is. Guid.Empty means a
            // new namespace with the selector's name must be created.
            if (selectedNamespace.Id != Guid.Empty)
            {
                return selectedNamespace;
            }

            // Creating the namespace changes the project, so locked devices need confirmation.
            // Declining returns null and stops the command.
            if (parameter.IsLocked && 
                !m_MessageBoxService.Value.ShowWarning(
                    PluginTexts.LockedDeviceWarningHeader,
                    string.Format(PluginTexts.CreateNamespaceForLockedDeviceConfirmMessage, parameter.Name)))
            {
                return null;
            }

            // The project is saved before the restore point is taken, and again after the new id
            // has been stored on the device.
            await m_ProjectOperationsService.Value.SaveProjectAsync();

            await m_RestorePointService.Value.CreateRestorePointAsync(
                string.Format(PluginTexts.CreateNamespaceRestorePointMessage, parameter.Name ?? string.Empty));

            var apiUri = m_ValriTecParametersService.Value.GetApiUri(cloudPortalObject);
            var id = await m_NamespaceService.Value.CreateCloudNamespaceAsync(
                apiUri,
                accessToken,
                cloudPortalObject.Organization.Id,
                selectedNamespace.Name);

            selectedNamespace.Id = id;
            
            // Storing the new id on the device makes later runs start from this namespace instead
            // of creating another one.
            await m_NamespaceService.Value.SetNamespace(parameter, selectedNamespace);

            await m_ProjectOperationsService.Value.SaveProjectAsync();

            return selectedNamespace;
        }

        private void ShowWarning(IPortalObject portalObject, string message)
        {
            m_NotificationsService.Value.Notify(portalObject, PluginTexts.AddTagsErrorHeader, message, IssueType.Warning);
        }

        private void ShowError(IPortalObject portalObject, string message)
        {
            // Errors get troubleshooting help appended; warnings do not.
            message = message + Environment.NewLine + PluginTexts.TroubleshootingHelp;
            m_NotificationsService.Value.Notify(portalObject, PluginTexts.AddTagsErrorHeader, message, IssueType.Error);
        }
    }
}
