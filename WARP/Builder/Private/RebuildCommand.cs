/*
 * Rebuilds every buildable after the user confirms or a stored choice says yes. It saves the
 * project, creates a restore point, marks the solution parts of device portal objects as needing
 * regeneration, and then runs the rebuild. The buildables are flagged as building for the whole
 * rebuild. The overridden text properties give the base command its regenerate-specific progress,
 * error and start messages.
 */
using TelriRa.AutomationPortal.Api.Builder;
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.Localization;
using Cinch;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using System.Collections.Generic;
using TelriRa.Common.Messages;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Archive;
using TelriRa.AutomationPortal.Api.BusyLockService;

namespace TelriRa.AutomationPortal.Builder.Private
{
    class RebuildCommand : BuildCommandBase
    {
        /// <summary>
        /// Used only to mark solution parts of device portal objects for regeneration before the
        /// rebuild runs.
        /// </summary>
        private readonly ISolutionsService m_SolutionsService;

        public RebuildCommand(ILoggerFacade logger,
            IProjectOperationsService projectOperationsService,
            IBuildService buildService,
            IMessageBoxService messageBoxService,
            IProjectPropertiesService projectPropertiesService,
            Func<IEnumerable<IBuildable>> buildablesDelegate,
            IMessageService messageService,
            IRememberChoiceMessageBoxService rememberChoiceMessageBoxService,
            ISolutionsService solutionsService,
            IRestorePointService restorePointService,
            IBusyLockService busyLockService) : base(logger, projectOperationsService, buildService, messageBoxService, projectPropertiesService, buildablesDelegate, messageService, rememberChoiceMessageBoxService, restorePointService, busyLockService)
        {
            m_SolutionsService = solutionsService;
        }

        protected override string ProgressTitle => ApplicationTexts.Regenerate;

        protected override string ProgressDescription => ApplicationTexts.RebuildProgressDescription;

        protected override string ProgressErrorMessage => ApplicationTexts.BuildErrorMessage;

        protected override string MessageDescription => ApplicationTexts.RegenerateStartedMessage;

        protected override Task CreateTask()
        {
            Logger.Info(string.Join(" ", Constants.Builder, Constants.Start, Constants.Regenerate));

            // The sequence is materialised once, so the same set is flagged, rebuilt and reset
            // even if the delegate would later yield different items.
            var buildables = Buildables().ToArray();

            // The rebuild is chained to start only after the save task, so regeneration works from
            // the saved project state.
            return ProjectOperationsService.SaveProjectAsync().Then(() => DeleteAndRebuild(buildables));
        }

        private async Task DeleteAndRebuild(IBuildable[] buildables)
        {
            // Awaited first, so the restore point is taken before any solution part is marked or
            // any build flag changes.
            await RestorePointService.CreateRestorePointAsync(Constants.Regenerate);

            // Only buildables that are also device portal objects get their solution parts marked;
            // other buildables are rebuilt without this step.
            foreach (var devicePortalObject in buildables.OfType<IDevicePortalObject>())
            {
                m_SolutionsService.SetRequiresRegenerateForSolutionParts(devicePortalObject);
            }

            foreach (var buildable in buildables)
            {
                buildable.IsBuilding = true;
            }

            // Pairing the flags with a finally block clears IsBuilding even when RebuildAsync
            // throws, while the exception still faults the returned task.
            try
            {
                await BuildService.RebuildAsync(buildables);
            }
            finally
            {
                foreach (var buildable in buildables)
                {
                    buildable.IsBuilding = false;
                }
            }

        }

        public override void Execute(object parameter)
        {
            // A stored remembered choice skips the dialog; of the three outcomes, only true
            // proceeds.
            var confirmation = RememberChoiceMessageBoxService.ShowMessageBoxOrGetStoredChoice(Constants.RegenerateRememberChoice, ApplicationTexts.RegenerateMessageBoxCaption, ApplicationTexts.RegenerateMessageBoxConfirmMessage);

            switch (confirmation)
            {
                // Both null and false leave the command doing nothing, so no save, restore point
                // or rebuild happens.
                case null:
                    break;
                case true:
                    base.Execute(parameter);
                    break;
                case false:
                    break;
            }
        }
    }
}
