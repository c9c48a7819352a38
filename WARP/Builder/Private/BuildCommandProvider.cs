using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Weldera.AutomationPortal.Workspace.Resources.Localization;
using TelriRa.AutomationPortal.Api.Archive;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.BusyLockService;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Selection;
using TelriRa.Common.Messages;
using TelriRa.CommonSystemServices.Assertion;
using TelriRa.AutomationPortal.Api.Interfaces;
using Cinch;

namespace TelriRa.AutomationPortal.Builder.Private
{
    /// <summary>
    /// Exported provider of build commands.
    /// </summary>
    [Export(typeof(IBuildCommandProvider))]
    internal class BuildCommandProvider : IBuildCommandProvider
    {
        private readonly ILoggerFacade _logger;
        private readonly IProjectOperationsService _projectOperationsService;
        private readonly IBuildService _buildService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IProjectPropertiesService _projectPropertiesService;
        private readonly IMessageService _loggingService;
        private readonly IWorkSpaceSelectionService _selectionService;
        private readonly IRememberChoiceMessageBoxService _rememberChoiceMessageBoxService; 
        private readonly ISolutionsService _solutionsService;
        private readonly IRestorePointService _restorePointService;
        private readonly IBusyLockService _busyLockService;

        /// <summary>
        /// Build command constructor
        /// </summary>
        /// <param name="logger">The logger service</param>
        /// <param name="projectOperationsService">The project operations service</param>
        /// <param name="buildService">The build service</param>
        /// <param name="messageBoxService">The message box</param>
        /// <param name="projectPropertiesService">The commonm project proeprties iface</param>
        /// <param name="loggingService">Message logger</param>
        /// <param name="selectionService">The selection service</param>
        /// <param name="rememberChoiceMessageBoxService">Remember choice during user interaction</param>
        /// <param name="solutionsService">solution service used to get the solution part device</param>
        [ImportingConstructor]
        public BuildCommandProvider(ILoggerFacade logger, IProjectOperationsService projectOperationsService, IBuildService buildService, IMessageBoxService messageBoxService,
            IProjectPropertiesService projectPropertiesService, IMessageService loggingService, IWorkSpaceSelectionService selectionService, IRememberChoiceMessageBoxService rememberChoiceMessageBoxService, 
            ISolutionsService solutionsService, IRestorePointService restorePointService, IBusyLockService busyLockService)
        {
            _logger = logger;
            _solutionsService = solutionsService;
            _projectOperationsService = projectOperationsService;
            _buildService = buildService;
            _messageBoxService = messageBoxService;
            _projectPropertiesService = projectPropertiesService;
            _loggingService = loggingService;
            _selectionService = selectionService;
            _rememberChoiceMessageBoxService = rememberChoiceMessageBoxService;
            _restorePointService = restorePointService;
	         _busyLockService = busyLockService;
        }

        /// <summary>
        /// Creates an instance of the command that can generate the primary selection.
        /// </summary>
        /// <returns>The build command.</returns>
        public IBuildCommand ProvideGenerateCommand()
        {
            // GetPrimaryBuildable is passed as a delegate, not called here, so the selection is
            // read each time the command invokes it rather than when the command is created.
            return new BuildCommand(_logger, _projectOperationsService, _buildService, _messageBoxService, _projectPropertiesService, GetPrimaryBuildable, _loggingService, 
					 _rememberChoiceMessageBoxService, _restorePointService, _busyLockService);
        }

        /// <summary>
        /// Provide the build command.
        /// </summary>
        /// <param name="buildables">The buildables provider.</param>
        /// <returns>The build command.</returns>
        public IBuildCommand ProvideGenerateCommand(Func<IEnumerable<IBuildable>> buildables)
        {
            // A null provider is rejected here, before a command exists that would call it.
            Assert.IsNotNull(buildables, Resource.GUIUpdateFailure);

            return new BuildCommand(_logger, _projectOperationsService, _buildService, _messageBoxService, _projectPropertiesService, buildables, _loggingService,
						 _rememberChoiceMessageBoxService, _restorePointService, _busyLockService);
        }

        /// <summary>
        /// Provide the re-generate command.
        /// </summary>
        /// <param name="buildables">The buildables provider.</param>
        /// <returns>The re-generate command.</returns>
        public IBuildCommand ProvideRegenerateCommand(Func<IEnumerable<IBuildable>> buildables)
        {
            Assert.IsNotNull(buildables, Resource.GUIUpdateFailure);

            // Regenerate is the only command here that also receives the solutions service.
            return new RebuildCommand(_logger, _projectOperationsService, _buildService, _messageBoxService, _projectPropertiesService, buildables, _loggingService, 
								_rememberChoiceMessageBoxService, _solutionsService, _restorePointService, _busyLockService);
        }

        /// <summary>
        /// Provide the deploy command.
        /// </summary>
        /// <param name="ethernerPorts"></param>
        /// <param name="buildables">build this</param>
        /// <returns>the deploy command</returns>
        public IBuildCommand ProvideDeployCommand(EthernetPort[] ethernerPorts, Func<IEnumerable<IBuildable>> buildables)
        {
            Assert.IsNotNull(buildables, Resource.GUIUpdateFailure);

            // The ethernet ports are passed on to the command unchanged.
            return new DeployCommand(_logger, _projectOperationsService, _buildService, _messageBoxService, _projectPropertiesService, ethernerPorts, buildables, _loggingService, 
							 _rememberChoiceMessageBoxService, _restorePointService, _busyLockService);
        }

        /// <summary>
        /// Provide the retrieve command.
        /// </summary>
        /// <param name="buildables">The buildables provider.</param>
        /// <param name="ethernetPorts">a list of ethernet ports to use, or empty if none specifikied</param>
        /// <returns>The retrieve command.</returns>
        public IBuildCommand ProvideRetrieveCommand(EthernetPort[] ethernetPorts, Func<IEnumerable<IBuildable>> buildables)
        {
            // The ports may be empty when none were specified, as the parameter doc notes.
            return new RetrieveCommand(_logger, _projectOperationsService, _buildService, _messageBoxService, _projectPropertiesService, ethernetPorts, buildables, _loggingService, 
							 _rememberChoiceMessageBoxService, _restorePointService, _busyLockService);
        }

        /// <summary>
        /// Yields the buildables for the current selection. A selected solution takes precedence
        /// over all other selections.
        /// </summary>
        private IEnumerable<IBuildable> GetPrimaryBuildable()
        {
            // The cast gives null when the primary selection is not a solution object, and the
            // code then falls through to the plain selection list.
            SolutionPortalObject solutionPortalObject = _selectionService.PrimarySelection as SolutionPortalObject;
            if (solutionPortalObject != null)
            {
                // Several solution parts can map to the same device, so Distinct keeps each
                // buildable once, using its default equality. OfType drops null results and
                // devices that are not IBuildable.
                return solutionPortalObject.SolutionParts.Select(GetProjectObjectFromSolutionPart).OfType<IBuildable>().Distinct();
            }
            // This branch is reached only when the primary selection is not a solution. Selected
            // objects that are not IBuildable are skipped, so the result may be empty.
            return _selectionService.Selections.OfType<IBuildable>();
        }

        /// <summary>
        /// Adapts the solutions service lookup to the Select call above. Results that are not
        /// buildable are filtered out by the caller.
        /// </summary>
        private IPortalObject GetProjectObjectFromSolutionPart(SolutionPart part)
        {
            return _solutionsService.GetDeviceFromSolutionPart(part);
        }
    }
}
