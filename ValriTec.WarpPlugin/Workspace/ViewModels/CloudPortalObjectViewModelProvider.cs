/*
 * Supplies the workspace designer with view models for models whose portal object is a
 * CloudPortalObject. SupportsModel performs that type test. Provide builds a
 * CloudPortalObjectViewModel from the model together with the global delete command, a new logout
 * command, a new command for viewing in the browser, and the connector provider, resource
 * dictionary injector and device upgrade services. All seven dependencies arrive as Lazy wrappers
 * and are checked for null once, in the constructor.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using TelriRa.ValriTec.WarpPlugin.Authentication.AssociatedObjects;
using TelriRa.ValriTec.WarpPlugin.Command;
using TelriRa.ValriTec.WarpPlugin.Services;
using TelriRa.ValriTec.WarpPlugin.Utilities;
using TelriRa.AutomationPortal.Api.Commands;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Notifications;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.AutomationPortal.Api.Workspace.ViewModels;
using TelriRa.AutomationPortal.DeviceVersionSelection;
using TelriRa.AutomationPortal.Workspace.Private.ViewModels;

namespace TelriRa.ValriTec.WarpPlugin.Workspace.ViewModels
{
    /// <summary>
    /// Provider for the CloudPortalObjectViewModel.
    /// </summary>
    [Export(typeof(IWorkSpaceDesignerItemViewModelImplementationProvider))]
    public sealed class CloudPortalObjectViewModelProvider : IWorkSpaceDesignerItemViewModelImplementationProvider
    {
        /// <summary>
        /// Each dependency stays a Lazy wrapper, so the underlying service is created only when
        /// Value is read. For the global commands, the connector provider, the resource dictionary
        /// injector and the upgrade service, that read happens in Provide.
        /// </summary>
        private readonly Lazy<IGlobalCommands> globalCommands;
        private readonly Lazy<IFullyCreatedConnectorViewModelProvider> cloudConnectorViewModelProvider;
        private readonly Lazy<IResourceDictionaryInjectorService> resourceDictionaryInjectorService;
        private readonly Lazy<IUpgradeDeviceService> upgradeDeviceService;
        private readonly Lazy<IAuthenticationService> authenticationService;
        private readonly Lazy<IValriTecBrowserService> valriTecBrowserService;
        private readonly Lazy<INotificationsService> notificationsService;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudPortalObjectViewModelProvider"/> class.
        /// </summary>
        /// <param name="globalCommands">Provider for global commands.</param>
        /// <param name="cloudConnectorViewModelProvider">Provider for viewmodels for a <see cref="CloudConnector"/> object.</param>
        /// <param name="resourceDictionaryInjectorService">Service for injecting a view resource dictionary.</param>
        /// <param name="upgradeDeviceService">Upgrades the device that is selected.</param>
        /// <param name="authenticationService">Authentication provider.</param>
        /// <param name="valriTecBrowserService">Acirro + browser service.</param>
        /// <param name="notificationsService">Notification service.</param>
        [ImportingConstructor]
        public CloudPortalObjectViewModelProvider(
            Lazy<IGlobalCommands> globalCommands,
            Lazy<IFullyCreatedConnectorViewModelProvider> cloudConnectorViewModelProvider,
            Lazy<IResourceDictionaryInjectorService> resourceDictionaryInjectorService,
            Lazy<IUpgradeDeviceService> upgradeDeviceService,
            Lazy<IAuthenticationService> authenticationService,
            Lazy<IValriTecBrowserService> valriTecBrowserService,
            Lazy<INotificationsService> notificationsService)
        {
            // A single null argument throws its ArgumentException directly, and several nulls
            // throw one AggregateException holding one exception per null. Either way no field is
            // assigned unless all seven arguments are present.
            Assert.IsNotNull(globalCommands, cloudConnectorViewModelProvider, resourceDictionaryInjectorService, upgradeDeviceService, authenticationService, valriTecBrowserService, notificationsService);

            this.globalCommands = globalCommands;
            this.cloudConnectorViewModelProvider = cloudConnectorViewModelProvider;
            this.resourceDictionaryInjectorService = resourceDictionaryInjectorService;
            this.upgradeDeviceService = upgradeDeviceService;
            this.authenticationService = authenticationService;
            this.notificationsService = notificationsService;
            this.valriTecBrowserService = valriTecBrowserService;
        }

        /// <inheritdoc />
        bool IWorkSpaceDesignerItemViewModelImplementationProvider.SupportsModel(ModelBase model)
        {
            // A null model or a null PortalObject passes through the null-conditional access, and
            // the type test then returns false.
            return (model?.PortalObject is CloudPortalObject);
        }

        /// <inheritdoc />
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public IWorkSpaceDesignerItemViewModel Provide(ModelBase model)
        {
            // Provide does not repeat the SupportsModel check. Each call creates fresh
            // LogoutCommand and ViewValriTecCommand instances and hands them the Lazy wrappers
            // unresolved, while the delete command and the other three services are read through
            // Value here.
            return new CloudPortalObjectViewModel(
                model,
                globalCommands.Value.Delete,
                new LogoutCommand(authenticationService),
                new ViewValriTecCommand(valriTecBrowserService, notificationsService),
                cloudConnectorViewModelProvider.Value,
                resourceDictionaryInjectorService.Value,
                upgradeDeviceService.Value);
        }
    }
}
