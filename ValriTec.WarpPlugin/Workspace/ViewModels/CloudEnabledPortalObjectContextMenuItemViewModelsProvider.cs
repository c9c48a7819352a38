/*
 * For any portal object that reports itself cloud-enabled, MEF-discovered code that builds three
 * context menu entries: add tags, edit tags and clear namespace. Composition hands the importing
 * constructor fifteen Lazy service wrappers, which are kept unopened in fields. Each Provide call
 * creates new menu item view models whose commands receive the subset of those wrappers they need,
 * with the clicked portal object as the item's context. Nothing here reads a Lazy's Value, so no
 * service is resolved while the menu is being built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Services;
using TelriRa.ValriTec.WarpPlugin.Command;
using TelriRa.ValriTec.WarpPlugin.Extensions;
using TelriRa.ValriTec.WarpPlugin.Services;
using TelriRa.ValriTec.WarpPlugin.Texts;
using TelriRa.ValriTec.WarpPlugin.Utilities;
using TelriRa.AutomationPortal.Api.Archive;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Menu;
using TelriRa.AutomationPortal.Api.Notifications;
using TelriRa.AutomationPortal.Api.Progress;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Workspace.Private.ViewModels;
using TelriRa.Common.Messages;
using IoT.TelemetrySelector.Entrypoints;

namespace TelriRa.ValriTec.WarpPlugin.Workspace.ViewModels
{
    /// <summary>
    /// Exporting under the interface type lets composition find this provider among other
    /// IContextMenuItemViewModelsProvider exports instead of code creating it directly.
    /// </summary>
    [Export(typeof(IContextMenuItemViewModelsProvider))]
    internal class CloudEnabledPortalObjectContextMenuItemViewModelsProvider : IContextMenuItemViewModelsProvider
    {
        /// <summary>
        /// Pack-relative image paths inside this plugin's assembly; the assembly name at the start
        /// of each path must match the built assembly or the icons will not load.
        /// </summary>
        private const string addTagsMenuItemResourceLocation = @"/ValriTec.WarpPlugin;component/Images/Commands/AddTagsMenuItem_16x16.png";
        private const string editTagsMenuItemResourceLocation = @"/ValriTec.WarpPlugin;component/Images/Commands/EditTagsMenuItem_16x16.png";
        private const string clearNamespaceMenuItemResourceLocation = @"/ValriTec.WarpPlugin;component/Images/Commands/ClearNamespaceMenuItem_16x16.png";
        /// <summary>
        /// The services are held as Lazy so they stay unresolved until a command reads Value, and
        /// the same wrapper instances are shared by every command this provider creates.
        /// </summary>
        private readonly Lazy<IIxCloudService> _ixCloudService;
        private readonly Lazy<ICloudTagService> _cloudTagService;
        private readonly Lazy<IAuthenticationService> _authenticationService;
        private readonly Lazy<IOrganizationService> _organizationService;
        private readonly Lazy<INamespaceService> _namespaceService;
        private readonly Lazy<IPortalObjectLookupService> _portalObjectLookupService;
        private readonly Lazy<ITelemetrySelectorServiceWrapper> _telemetrySelectorServiceWrapper;
        private readonly Lazy<INotificationsService> _notificationsService;
        private readonly Lazy<IValriTecBrowserService> _valriTecBrowserService;
        private readonly Lazy<IPortalMessageBoxService> _portalMessageBoxService;
        private readonly Lazy<IRestorePointService> _restorePointService;
        private readonly Lazy<IProjectOperationsService> _projectOpearationsService;
        private readonly Lazy<IValriTecParametersService> _valriTecParametersService;
        private readonly Lazy<IMessageService> _messageService;
        private readonly Lazy<IProgressService> _progressService;

        /// <summary>
        /// MEF calls this constructor and fills each Lazy parameter from the matching export.
        /// </summary>
        [ImportingConstructor]
        public CloudEnabledPortalObjectContextMenuItemViewModelsProvider(
            Lazy<IIxCloudService> ixCloudService,
            Lazy<ICloudTagService> cloudTagService,
            Lazy<IAuthenticationService> authenticationService,
            Lazy<IOrganizationService> organizationService,
            Lazy<INamespaceService> namespaceService,
            Lazy<IPortalObjectLookupService> portalObjectLookupService,
            Lazy<ITelemetrySelectorServiceWrapper> telemetrySelectorServiceWrapper, 
            Lazy<INotificationsService> notificationsService,
            Lazy<IValriTecBrowserService> valriTecBrowserService,
            Lazy<IPortalMessageBoxService> portalMessageBoxService,
            Lazy<IRestorePointService> restorePointService,
            Lazy<IProjectOperationsService> projectOperationsService,
            Lazy<IValriTecParametersService> valriTecParametersService,
            Lazy<IMessageService> messageService,
            Lazy<IProgressService> progressService)
        {
            // The array holds the Lazy wrappers themselves, so this check concerns only the
            // wrappers and does not touch any Value.
            Assert.IsNotNull(new object[] { ixCloudService, cloudTagService, authenticationService, organizationService, namespaceService, portalObjectLookupService, telemetrySelectorServiceWrapper, notificationsService, valriTecBrowserService, portalMessageBoxService, restorePointService, projectOperationsService, valriTecParametersService, messageService, progressService });
            _ixCloudService = ixCloudService;
            _cloudTagService = cloudTagService;
            _authenticationService = authenticationService;
            _organizationService = organizationService;
            _namespaceService = namespaceService;
            _portalObjectLookupService = portalObjectLookupService;
            _telemetrySelectorServiceWrapper = telemetrySelectorServiceWrapper;
            _notificationsService = notificationsService;
            _valriTecBrowserService = valriTecBrowserService;
            _portalMessageBoxService = portalMessageBoxService;
            _restorePointService = restorePointService;
            _projectOpearationsService = projectOperationsService;
            _valriTecParametersService = valriTecParametersService;
            _messageService = messageService;
            _progressService = progressService;
        }

        /// <summary>
        /// The host asks this before calling Provide; the whole decision rests on the
        /// IsCloudEnabled extension method.
        /// </summary>
        bool IContextMenuItemViewModelsProvider.Supports(IPortalObject portalObject)
        {
            return portalObject.IsCloudEnabled();
        }

        IEnumerable<ContextMenuItemViewModel> IContextMenuItemViewModelsProvider.Provide(IPortalObject portalObject)
        {
            // The list order sets the menu order, and every call builds new view models and new
            // commands, so no command instance is shared between two menus.
            return new List<ContextMenuItemViewModel>
            {
                CreateAddTagsContextMenuViewModel(portalObject),
                CreateEditTagsContextMenuItemViewModel(portalObject),
                CreateClearNamespaceContextMenuItemViewModel(portalObject)
            };        
        }
        
        private ContextMenuItemViewModel CreateAddTagsContextMenuViewModel(IPortalObject portalObject)
        {
            // AddTagsCommand takes all fifteen services, but in a different order from the
            // constructor: parameters, message and progress come before message box, project
            // operations and restore point, so the order must be kept in line with its
            // constructor.
            return new ContextMenuItemViewModel
            {
                Header = PluginTexts.AddTagsContextMenuItemHeader,
                ImageSource = addTagsMenuItemResourceLocation,
                CommandName = AddTagsCommand.CommandName,
                Command = new AddTagsCommand(
                    _ixCloudService,
                    _cloudTagService,
                    _authenticationService,
                    _organizationService,
                    _namespaceService,
                    _portalObjectLookupService,
                    _telemetrySelectorServiceWrapper,
                    _notificationsService,
                    _valriTecBrowserService,
                    _valriTecParametersService,
                    _messageService,
                    _progressService,
                    _portalMessageBoxService,
                    _projectOpearationsService,
                    _restorePointService),
                Context = portalObject
            };
        }

        private ContextMenuItemViewModel CreateEditTagsContextMenuItemViewModel(IPortalObject portalObject)
        {
            // Edit tags needs only six of the services: authentication, organization, namespace,
            // object lookup, notifications and browser.
            return new ContextMenuItemViewModel
            {
                Header = PluginTexts.EditTagsContextMenuItemHeader,
                ImageSource = editTagsMenuItemResourceLocation,
                CommandName = EditTagsCommand.CommandName,
                Command = new EditTagsCommand(
                    _authenticationService,
                    _organizationService,
                    _namespaceService,
                    _portalObjectLookupService,
                    _notificationsService,
                    _valriTecBrowserService),
                Context = portalObject
            };
        }

        private ContextMenuItemViewModel CreateClearNamespaceContextMenuItemViewModel(IPortalObject portalObject)
        {
            // Clear namespace uses five services; it is the only item that uses the message box,
            // restore point and project operations services without the cloud and authentication
            // services.
            return new ContextMenuItemViewModel
            {
                Header = PluginTexts.ClearNamespaceContextMenuItemHeader,
                ImageSource = clearNamespaceMenuItemResourceLocation,
                CommandName = ClearNamespaceCommand.CommandName,
                Command = new ClearNamespaceCommand(
                    _namespaceService,
                    _notificationsService,
                    _portalMessageBoxService,
                    _restorePointService,
                    _projectOpearationsService),
                Context = portalObject
            };
        }
    }
}
