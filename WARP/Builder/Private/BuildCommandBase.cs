/*
 * Base class for build-style commands. It stores injected services and a delegate that returns the
 * items to act on. The command is enabled only while none of those items is locked. Both Execute
 * and ExecuteAsync go through ExecuteInternalAsync, which first awaits the precondition check.
 * Only if that check passes does it stamp the generate time, post an information message and await
 * the subclass's CreateTask.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldera.AutomationPortal.Workspace.Resources.Localization;
using TelriRa.AutomationPortal.Api.Archive;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.BusyLockService;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.Common.Messages;
using TelriRa.CommonSystemServices.Assertion;
using TelriRa.AutomationPortal.Api.Interfaces;
using Cinch;
using Microsoft.Practices.Prism.Commands;
using IProjectPropertiesService = TelriRa.AutomationPortal.Api.Project.IProjectPropertiesService;

namespace TelriRa.AutomationPortal.Builder.Private
{
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    internal abstract class BuildCommandBase : AbstractCommand, IBuildCommand
    {
        protected readonly ILoggerFacade Logger;
        protected readonly IProjectOperationsService ProjectOperationsService;
        protected readonly IBuildService BuildService;
        protected readonly IMessageBoxService MessageBox;
        protected readonly IRememberChoiceMessageBoxService RememberChoiceMessageBoxService;
        protected readonly IRestorePointService RestorePointService;
        protected readonly IProjectPropertiesService ProjectPropertiesService;
        /// <summary>
        /// A delegate rather than a list, so every call to CanExecute or the precondition check
        /// reads the selection as it is at that moment, not as it was when the command was built.
        /// </summary>
        protected readonly Func<IEnumerable<IBuildable>> Buildables;
        private readonly IMessageService _messageService;
        private readonly IBusyLockService _busyLockService;

        /// <summary>
        ///     Constructs the <see cref="BuildCommand" /> command.
        /// </summary>
        protected BuildCommandBase(ILoggerFacade logger, IProjectOperationsService projectOperationsService, IBuildService buildService,
            IMessageBoxService messageBox, IProjectPropertiesService projectPropertiesService, Func<IEnumerable<IBuildable>> buildables,
            IMessageService messageService, IRememberChoiceMessageBoxService rememberChoiceMessageBoxService, IRestorePointService restorePointService, IBusyLockService busyLockService)
        {
            // Four of the dependencies are asserted here; the remaining ones are stored as passed.
            Assert.IsNotNull(logger, Resource.GUIUpdateFailure);
            Assert.IsNotNull(projectOperationsService, Resource.GUIUpdateFailure);
            Assert.IsNotNull(buildService, Resource.GUIUpdateFailure);
            Assert.IsNotNull(buildables, Resource.GUIUpdateFailure);
            Logger = logger;
            ProjectOperationsService = projectOperationsService;
            BuildService = buildService;
            MessageBox = messageBox;
            RememberChoiceMessageBoxService = rememberChoiceMessageBoxService;
            RestorePointService = restorePointService;
            ProjectPropertiesService = projectPropertiesService;
            Buildables = buildables;
            _messageService = messageService;
            _busyLockService = busyLockService;
        }

        protected abstract string ProgressTitle { get; }

        protected abstract string ProgressDescription { get; }

        protected abstract string ProgressErrorMessage { get; }

        /// <summary>
        /// Subclasses supply these texts; MessageDescription becomes the body of the information
        /// message posted when execution starts.
        /// </summary>
        protected abstract string MessageDescription { get; }

        /// <summary>
        ///     Check if we can build the command.
        /// </summary>
        /// <returns>If the command can be executed.</returns>
        public override bool CanExecute(object parameter)
        {
            var selectedItems = Buildables();
            // All returns true for an empty sequence, so with nothing selected the command stays
            // enabled and execution then reaches the Any assertion in
            // ConditionsFullfilledToCreateAsync.
            return selectedItems.All(buildable => !buildable.IsLocked);
        }

        protected async Task ExecuteInternalAsync(Func<Task> executeTask)
        {
            // The preconditions run first, so a refused or cancelled run leaves LastGenerateTime
            // and the message list untouched.
            if (await ConditionsFullfilledToCreateAsync())
            {
                _messageService.LastGenerateTime = DateTime.Now;
                _messageService.AddMessage(Resource.SolutionBuileder, MessageDescription, LogLevel.Information);
                await executeTask();
            }
        }

        /// <summary>
        ///     Execute the command.
        /// </summary>
        /// <param name="parameter">Parameters</param>
        public override void Execute(object parameter)
        {
            // The returned task is not awaited, so Execute returns at the first yielding await;
            // callers that must wait for completion use ExecuteAsync.
            ExecuteInternalAsync(CreateTask);
        }

        public virtual Task ExecuteAsync()
        {
            return ExecuteInternalAsync(CreateTask);
        }

        /// <summary>
        /// Invoked only after ConditionsFullfilledToCreateAsync has returned true.
        /// </summary>
        protected abstract Task CreateTask();

        protected virtual Task<bool> ConditionsFullfilledToCreateAsync()
        {
            // ToArray evaluates the delegate once, so the null check and the Any check inspect the
            // same items.
            var selectedItems = Buildables().ToArray();
            Assert.IsNotNull(selectedItems, Resource.GUIUpdateFailure);

            var hasBuildables = selectedItems.Any();
            Assert.IsTrue(hasBuildables, Resource.GUIUpdateFailure);

            // For a project that has no name yet, the result of the save confirmation decides the
            // outcome. On this path the IsBuilding check below is not reached.
            if (ProjectPropertiesService.HasProjectName == false)
            {
                return ProjectOperationsService.ConfirmSaveNewProjectAsync();
            }

            // A run already in progress blocks a new one. A warning is posted and false is
            // returned, so ExecuteInternalAsync skips CreateTask.
            if (BuildService.IsBuilding)
            {
                // Building in progress, we can not proceed now.
                _messageService.AddMessage(Resource.BuildProgressInProgress, Resource.ActionFailed, LogLevel.Warning);
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }
    }
}
