/*
 * Saves the project and then retrieves it from the controller for the current buildables. The
 * controller address is picked from the configured Ethernet ports' IP addresses by the active VNC
 * address check. Unlike the rebuild command, Execute starts at once with no confirmation prompt.
 * CanExecute reports false, though, so bound UI that honours it stays disabled.
 */
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using System;
using System.Linq;
using System.Threading.Tasks;
using TelriRa.Localization;
using Cinch;
using System.Collections.Generic;
using TelriRa.Common.Messages;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Archive;
using TelriRa.AutomationPortal.Api.BusyLockService;

namespace TelriRa.AutomationPortal.Builder.Private
{
    class RetrieveCommand : BuildCommandBase
    {
        /// <summary>
        /// Ports whose IP addresses are the candidates passed to the active VNC address check.
        /// </summary>
        private readonly EthernetPort[] m_EthernetPorts;

        public RetrieveCommand(ILoggerFacade logger,
            IProjectOperationsService projectOperationsService,
            IBuildService buildService,
            IMessageBoxService messageBoxService,
            IProjectPropertiesService projectPropertiesService,
            EthernetPort[] ethernetPorts,
            Func<IEnumerable<IBuildable>> buildablesDelegate,
            IMessageService messageService,
            IRememberChoiceMessageBoxService rememberChoiceMessageBoxService,
            IRestorePointService restorePointService,
            IBusyLockService busyLockService) : base(logger,
            projectOperationsService,
            buildService,
            messageBoxService,
            projectPropertiesService,
            buildablesDelegate,
            messageService,
            rememberChoiceMessageBoxService,
            restorePointService,
            busyLockService)
        {
            m_EthernetPorts = ethernetPorts;
        }

        protected override string ProgressTitle => ApplicationTexts.Retrieve;

        protected override string ProgressDescription => ApplicationTexts.RetrieveProgressDescription;

        protected override string ProgressErrorMessage => ApplicationTexts.RetrieveErrorMessage;

        protected override string MessageDescription => ApplicationTexts.RetrieveStartedMessage;

        protected override Task CreateTask()
        {
            Logger.Info(string.Join(" ", Constants.Builder, Constants.Start, Constants.Retrieve));
            var buildables = Buildables().ToArray();

            // The address is resolved when the task is created, before the save, so a change in
            // port state during the save does not alter the target.
            var controllerIp = EthernetPortStatusChecker.GetActiveVncIpAddress(m_EthernetPorts.Select(ep => ep.IPAddress).ToArray());

            // Retrieval is chained after the save completes and receives the resolved address
            // together with the materialised buildables.
            return ProjectOperationsService.SaveProjectAsync().Then(() => BuildService.RetrieveProjectAsync(controllerIp, buildables));
        }

        public override void Execute(object parameter)
        {
            // Hands CreateTask to the base asynchronous runner directly, with no confirmation
            // step.
            ExecuteInternalAsync(CreateTask);
        }

        public override bool CanExecute(object parameter)
        {
            // Always false, regardless of parameter or project state.
            return false;
        }
    }
}
