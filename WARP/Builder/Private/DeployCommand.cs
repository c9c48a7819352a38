/*
 * Deploys the project's buildable items to a connected runtime, plugging deploy-specific texts,
 * checks and work into the hooks of BuildCommandBase. Execute first asks the user, or reuses a
 * remembered answer, whether to overwrite files, and hands over to the base only on an explicit
 * yes. ConditionsFullfilledToCreateAsync adds one check to the base conditions: an active address
 * must be found among the connected ports. CreateTask saves the project, makes a restore point and
 * then builds and deploys, flagging the items as building for the duration.
 */
using TelriRa.AutomationPortal.Api.BusyLockService;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Project;
using Cinch;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using TelriRa.AutomationPortal.Api.Archive;
using TelriRa.Brand;
using TelriRa.Common.Messages;
using TelriRa.Localization;

namespace TelriRa.AutomationPortal.Builder.Private
{
    internal class DeployCommand : BuildCommandBase
    {
        /// <summary>
        /// Port list given at construction; its addresses feed GetActiveVncIpAddress in both the
        /// condition check and task creation.
        /// </summary>
        private readonly EthernetPort[] connectedFcus;

        public DeployCommand(ILoggerFacade loggingService, IProjectOperationsService projectOperationsService,
            IBuildService buildService, IMessageBoxService messageBoxService,
            IProjectPropertiesService projectPropertiesService, EthernetPort[] connectedFcus,
            Func<IEnumerable<IBuildable>> getBuildableItems, IMessageService messageService,
            IRememberChoiceMessageBoxService rememberChoiceMessageBoxService,
            IRestorePointService restorePointService,
            IBusyLockService busyLockService)
            : base(loggingService, projectOperationsService, buildService, messageBoxService,
                projectPropertiesService, getBuildableItems, messageService, 
                rememberChoiceMessageBoxService, restorePointService,
                busyLockService)
        {
            this.connectedFcus = connectedFcus;
        }

        protected override string ProgressTitle
        {
            get { return ApplicationTexts.Deploy; }
        }

        protected override string ProgressDescription
        {
            get { return ApplicationTexts.DeployProgressDescription; }
        }

        protected override string ProgressErrorMessage
        {
            get { return ApplicationTexts.DeployErrorMessage; }
        }

        protected override string MessageDescription
        {
            get { return ApplicationTexts.DeployStartedMessage; }
        }

        protected override Task CreateTask()
        {
            Logger.Info(ApplicationTexts.BeforeDeployTaskStartsMessage);

            // Materialised once so the same items are flagged, deployed and unflagged even if the
            // buildables source yields something else later.
            var items = Buildables().ToArray();

            // Recomputed here rather than carried over from ConditionsFullfilledToCreateAsync, so
            // it reflects the ports at task creation.
            var activeIpAddress = EthernetPortStatusChecker.GetActiveVncIpAddress(connectedFcus.Select(fcu => fcu.IPAddress).ToArray());

            // Saving comes first and the deploy steps run in the continuation chained with Then.
            return ProjectOperationsService.SaveProjectAsync(null)
                .Then(async () =>
                {
                    // The restore point is made before any item is flagged, so a failure here
                    // leaves every IsBuilding value untouched.
                    await RestorePointService.CreateRestorePointAsync(ApplicationTexts.RestoreDeployMessage);
                    foreach (var buildable in items)
                    {
                        buildable.IsBuilding = true;
                    }
                    try
                    {
                        await BuildService.BuildAndDeployAsync(activeIpAddress, items);
                    }
                    finally
                    {
                        // Runs in finally so the flags are cleared even when BuildAndDeployAsync
                        // throws; the exception still propagates.
                        foreach (var item in items)
                        {
                            item.IsBuilding = false;
                        }
                    }

                });
        }

        public override void Execute(object parameter)
        {
            bool? overwriteAllFiles = RememberChoiceMessageBoxService.ShowMessageBoxOrGetStoredChoice(
                ApplicationConstants.OverwriteFilesLocal,
                ApplicationBrandTexts.Deploy_MessageBox_OverwriteFiles_Caption,
                ApplicationBrandTexts.Deploy_MessageBox_OverwriteFiles_Message);

            // Only an explicit true proceeds; false or null ends the command with no effect.
            if ((overwriteAllFiles != null) && (overwriteAllFiles == true))
                base.Execute(parameter);
        }

        protected override async Task<bool> ConditionsFullfilledToCreateAsync()
        {
            // A failed base condition returns false at once, before any address lookup.
            if (!await base.ConditionsFullfilledToCreateAsync())
            {
                return false;
            }

            var activeIpAddress = EthernetPortStatusChecker.GetActiveVncIpAddress(connectedFcus.Select(fcu => fcu.IPAddress).ToArray());

            // A null or empty address means no active runtime, so the user is told and creation is
            // blocked.
            if (string.IsNullOrEmpty(activeIpAddress))
            {
                MessageBox.ShowError(ApplicationTexts.DeployNoRuntimeFoundMessage, ApplicationTexts.DeployNoRuntimeFoundCaption);
                return false;
            }

            return true;
        }

    }
}
