/*
 * Builds device view models for the workspace designer, and MEF finds it through its export of
 * IWorkSpaceDesignerItemViewModelImplementationProvider. The composition container fills the
 * constructor with shared services, including every exported context menu provider, and the class
 * keeps them in fields. A caller asks SupportsModel whether a model fits, then calls Provide.
 * Provide wraps that WorkspaceDevice in a new DeviceViewModel and hands it the same service
 * instances, so every device view model made by one provider shares them.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Commands;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Menu;
using TelriRa.AutomationPortal.Api.Notifications;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.Workspace.ViewModels;
using TelriRa.AutomationPortal.Builder;
using TelriRa.AutomationPortal.DeviceVersionSelection;
using TelriRa.AutomationPortal.Import;
using TelriRa.AutomationPortal.RemoteControl.Vnc;
using TelriRa.AutomationPortal.Workspace;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using TelriRa.CommonSystemServices.Assertion;
using Cinch;


namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
        [Export(typeof(IWorkSpaceDesignerItemViewModelImplementationProvider))]
    internal 
        class
        DeviceViewModelProvider : IWorkSpaceDesignerItemViewModelImplementationProvider
            {
        /// <summary>
        /// Each field holds one service taken from the constructor. The fields are only passed on
        /// to DeviceViewModel in Provide, and nothing else in this class reads them.
        /// </summary>
        readonly ILoggerFacade logger;
        readonly IMessageBoxService messageBoxService;
        readonly IWorkspaceDisplayModeService workspaceDisplayModeService;
        readonly IFullyCreatedConnectorViewModelProvider fullyCreatedConnectorViewModelProvider;
        readonly IExternalToolViewModelProvider externalToolViewModelProvider;
        readonly IExternalResourceViewModelProvider externalResourceViewModelProvider;
        readonly IBuildCommandProvider buildCommandProvider;
        readonly IVncService vncService;
        readonly IRepository<IPortalObject> portalObjectRepository;
        readonly ISolutionsService solutionsService;
        readonly IBrowserService browserService;
        readonly IGlobalCommands globalCommands;
        readonly IModelBaseRepository modelBaseRepository;
        readonly IUpgradeDeviceService upgradeDeviceService;
        readonly IEnumerable<IContextMenuItemViewModelsProvider> contextMenuItemViewModelsProviders;
        readonly IImportExternalProjectService importExternalProjectService;
        readonly INotificationsService notificationsService;

        /// <summary>
        /// MEF calls this constructor, and ImportMany gathers all exports of
        /// IContextMenuItemViewModelsProvider into one sequence, which may be empty. No argument is
        /// null-checked here, so each DeviceViewModel gets the values exactly as the container
        /// supplied them.
        /// </summary>
        [ImportingConstructor]
        public DeviceViewModelProvider(ILoggerFacade logger, IMessageBoxService messageBoxService, IWorkspaceDisplayModeService workspaceDisplayModeService, IFullyCreatedConnectorViewModelProvider fullyCreatedConnectorViewModelProvider, IExternalToolViewModelProvider externalToolViewModelProvider, IExternalResourceViewModelProvider externalResourceViewModelProvider, IBuildCommandProvider buildCommandProvider, IVncService vncService, IRepository<IPortalObject> portalObjectRepository, ISolutionsService solutionsService, IBrowserService browserService, IGlobalCommands globalCommands, IModelBaseRepository modelBaseRepository, IUpgradeDeviceService upgradeDeviceService, [ImportMany]IEnumerable<IContextMenuItemViewModelsProvider> contextMenuItemViewModelsProviders, IImportExternalProjectService importExternalProjectService, INotificationsService notificationsService)
        {
            this.logger = logger;
            this.workspaceDisplayModeService = workspaceDisplayModeService;
            this.importExternalProjectService = importExternalProjectService;
            this.contextMenuItemViewModelsProviders = contextMenuItemViewModelsProviders;
            this.fullyCreatedConnectorViewModelProvider = fullyCreatedConnectorViewModelProvider;
            this.solutionsService = solutionsService;
            this.buildCommandProvider = buildCommandProvider;
            this.vncService = vncService;
            this.portalObjectRepository = portalObjectRepository;
            this.browserService = browserService;
            this.globalCommands = globalCommands;
            this.modelBaseRepository = modelBaseRepository;
            this.messageBoxService = messageBoxService;
            this.externalToolViewModelProvider = externalToolViewModelProvider;
            this.upgradeDeviceService = upgradeDeviceService;
            this.notificationsService = notificationsService;
            this.externalResourceViewModelProvider = externalResourceViewModelProvider;
        }

        /// <summary>
        /// The type test is an exact match, so a class derived from WorkspaceDevice is refused even
        /// though it would pass a cast. True is returned only when both the type matches and the
        /// portal object implements IDevicePortalObject.
        /// </summary>
        bool IWorkSpaceDesignerItemViewModelImplementationProvider.SupportsModel(ModelBase model)
        {
            return model.GetType() == typeof(WorkspaceDevice) && model.PortalObject is IDevicePortalObject;
        }

        /// <summary>
        /// This is the step after SupportsModel returned true. It asserts that the model is present
        /// and then casts it, so a model that is neither a WorkspaceDevice nor a subclass of one
        /// throws InvalidCastException. The portal object kind is not checked again here.
        /// </summary>
        IWorkSpaceDesignerItemViewModel IWorkSpaceDesignerItemViewModelImplementationProvider.Provide(ModelBase model)
        {
            Assert.IsNotNull(model, nameof(model));
            var device = (WorkspaceDevice) model;

            // The argument order differs from this class's constructor. The device sits between
            // the resource provider and the build command provider, and the context menu providers
            // come last, after the notifications service.
            return new DeviceViewModel(this.logger, this.messageBoxService, this.workspaceDisplayModeService, this.fullyCreatedConnectorViewModelProvider, this.externalToolViewModelProvider, this.externalResourceViewModelProvider, device, this.buildCommandProvider,
                                                  this.vncService, this.portalObjectRepository, this.solutionsService, this.browserService, this.globalCommands, this.modelBaseRepository, this.upgradeDeviceService, this.importExternalProjectService, this.notificationsService, this.contextMenuItemViewModelsProviders);
        }
    }
}
