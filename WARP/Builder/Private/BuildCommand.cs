/*
 * Runs project generation for a set of buildables. The command is enabled only when every
 * buildable is present and at least one still needs a build and is neither building nor locked.
 * Before running, it asks the user to confirm or reuses a stored choice. A run saves the project,
 * creates a restore point if needed, flags the buildables as building and passes them with a type
 * filter to the build service. Both async entry points go through the base class's
 * ExecuteInternalAsync, and the parameterless one builds with an empty type array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.Common.Messages;
using TelriRa.Localization;
using Cinch;
using Microsoft.Practices.Prism.Commands;
using TelriRa.AutomationPortal.Api.Archive;
using TelriRa.AutomationPortal.Api.BusyLockService;
using Microsoft.Practices.ServiceLocation;

namespace TelriRa.AutomationPortal.Builder.Private
{
    internal class BuildCommand : BuildCommandBase, IAsyncCommand<Type[]>
    {
        #region Data
        PropertyObserver<IBuildable> _propertyObserver;
        #endregion

        #region Constructors
        public BuildCommand(ILoggerFacade logger,
            IProjectOperationsService operationsService,
            IBuildService buildService,
            IMessageBoxService messageBoxService,
            IProjectPropertiesService projectProperties,
            Func<IEnumerable<IBuildable>> buildablesFactory, IMessageService messageService,
            IRememberChoiceMessageBoxService storeMessageBoxService, IRestorePointService restorePointService, IBusyLockService busyLockService)
            : base(logger, operationsService, buildService, messageBoxService, projectProperties, buildablesFactory, messageService, storeMessageBoxService, restorePointService, busyLockService)
        {
        }
        #endregion

        #region Properties
        protected override string ProgressErrorMessage
        {
            get { return ApplicationTexts.BuildErrorMessage; }
        }
        protected override string ProgressTitle
        {
            get { return ApplicationTexts.Generate; }
        }
        protected override string ProgressDescription
        {
            get { return ApplicationTexts.BuildProgressDescription; }
        }
        protected override string MessageDescription
        {
            get { return ApplicationTexts.GenerateStartedMessage; }
        }
        #endregion

        #region Public Methods
        public override bool CanExecute(object parameter)
        {        
            // If any buildable is missing, don't allow the command
            if (Buildables().Any(b => b == null))
                return false;

            // At least one buildable must need a build and be neither building nor locked, so a
            // run already in progress disables the command.
            if (!Buildables().Any(b => b.IsBuildRequired && !b.IsBuilding && !b.IsLocked))
                return false;

            return base.CanExecute(parameter);
        }

        public override void Execute(object parameter)
        {
            // The warning text comes from the first buildable only; because CanExecute needs a
            // matching buildable, the sequence has an element when it returned true before this
            // call.
            var runtimeWarning = Buildables().ToArray().First().GetGenerateWarningText();

            //Ask the user if the project should be regenerated and only execute if so
            var result = this.RememberChoiceMessageBoxService.ShowMessageBoxOrGetStoredChoice(MessageKeys.General_RegenWhatForName, ApplicationTexts.GenerateMessageBoxCaption, runtimeWarning);
            // A null answer counts as a refusal, so the base execution runs only on an explicit
            // yes.
            if (result != null && (bool)result)
                base.Execute(parameter);
        }

        public override Task ExecuteAsync()
        {
            return ExecuteInternalAsync(CreateTask);
        }

        /// <summary>
        /// This is the base class's task hook, and ExecuteAsync() passes it to
        /// ExecuteInternalAsync, so a parameterless run builds with Type.EmptyTypes.
        /// </summary>
        protected override Task CreateTask()
        {
            // This is a bit of a hack because we haven't figured out a better way
            // to keep the ExecuteAsync(Type[] parameter) signature and still support
            // base.CreateTask
            return ExecuteBuildAsync(Type.EmptyTypes);
        }

        public Task ExecuteAsync(Type[] parameter)
        {
            return ExecuteInternalAsync(() => this.ExecuteBuildAsync(parameter));
        }
        #endregion

        #region Private Methods
        private Task ExecuteBuildAsync(Type[] parameter)
        {
            Logger.Info(ApplicationTexts.MessageBuildProjectStart);

            // Taking a snapshot means the same buildables are flagged, built and unflagged, even
            // if the factory would later return a different set.
            var buildables = Buildables().ToArray();

            // The project is saved first, and the restore point and build run in the continuation
            // after the save.
            return ProjectOperationsService.SaveProjectAsync().Then(async () =>
            {
                //If any of the buildables requires a build, create a restore point
                if (buildables.Any(b => b.IsBuildRequired))
                    await RestorePointService.CreateRestorePointAsync("RestorePointBeforeGenerate");

                // Setting IsBuilding before the build makes CanExecute reject another run while
                // this one is in progress.
                foreach (var buildable in buildables)
                    buildable.IsBuilding = true;
                try
                {
                    await BuildService.BuildAsync(buildables, parameter);
                }
                finally
                {
                    // Resetting the flags in finally keeps a failed build from leaving the
                    // buildables marked as building, which would keep the command disabled.
                    foreach (var buildable in buildables)
                        buildable.IsBuilding = false;
                }
            });
        }
        #endregion
    }
}
