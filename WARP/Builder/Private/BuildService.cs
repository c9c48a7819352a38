/*
 * Runs build, rebuild, deploy, retrieve, clean and close requests by handing each group of
 * buildables to the imported builders whose supported type matches. The public build overloads
 * filter or flag items and then funnel into one private build. That build holds the Building busy
 * lock and shows indeterminate taskbar progress. It stops if a referenced solution part is
 * disconnected, then runs the builders one by one. The result is kept in buildSucceeded, which
 * BuildAndDeployAsync reads right after awaiting the build to decide whether to deploy. Failures
 * are logged and posted to the message service, and Changed fires after every build attempt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Cinch;
using TelriRa.AutomationPortal.Api.BusyLockService;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.Common.Messages;
using TelriRa.Localization;
using TelriRa.CommonSystemServices.Assertion;
using System.Windows.Shell;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using LogLevel = TelriRa.Common.Messages.LogLevel;

namespace TelriRa.AutomationPortal.Builder.Private
{
    /// <summary>
    /// Singleton service that handles build requests.
    /// </summary>
    [Export(typeof(IBuildService))]
    internal class BuildService : IBuildService
    {
        /// <summary>
        /// The project sub-folder that a restore leaves in place: the restore points, among them the archive being restored.
        /// </summary>
        internal const string CacheDirectory = Archive.Private.Services.RestorePointService.DirectoryName;

        /// <summary>
        /// The builders are run in this sequence's enumeration order by PerformStuffAsync.
        /// </summary>
        private readonly IEnumerable<IBuilder> builders;
        private readonly IMessageService messageService;
        private readonly ILoggerFacade logger;
        private readonly ISolutionsService solutionsService;
        private readonly IBusyLockService busyLockService;
        /// <summary>
        /// This is reset to false at the start of each build and set to true only after every
        /// matching builder has finished. It stays false after the solution-check early return and
        /// after exceptions that are handled without rethrowing.
        /// </summary>
        private bool buildSucceeded;

        [ImportingConstructor]
        public BuildService([ImportMany] IEnumerable<IBuilder> builders, IMessageService messageService, ILoggerFacade logger,
            ISolutionsService solutionsService, IBusyLockService busyLockService)
        {
            this.builders = builders;
            this.messageService = messageService;
            this.logger = logger;
            this.solutionsService = solutionsService;
            this.busyLockService = busyLockService;
        }

        /// <inheritdoc />
        public bool IsBuilding
        {
            // This checks the same area that the private BuildAsync holds for the whole of its
            // using block.
            get { return busyLockService.IsBusy(BusyLockArea.Building); }
        }

        /// <summary>
        /// Initiates building of a set of buildables.
        /// </summary>
        /// <param name="buildables">The buildables to build.</param>
        public Task BuildAsync(IEnumerable<IBuildable> buildables)
        {
            Assert.IsNotNull(buildables, nameof(buildables));
            Assert.IsTrue(buildables.Any(), "The build list is empty.");

            // Only items still flagged as needing a build pass the filter. If every item is up to
            // date the list is empty, but the build still takes the lock, fires Changed and
            // toggles the taskbar, with every builder skipped.
            var buildablesToBuild = buildables.Where(b => b.IsBuildRequired).ToList();

            // A List argument binds to the private List overload, not this one, so typesToBuild is
            // empty and no builder is excluded by type.
            return BuildAsync(buildablesToBuild);
        }

        /// <inheritdoc />
        public Task BuildAsync(IEnumerable<IBuildable> buildables, params Type[] typesToBuild)
        {
            Assert.IsNotNull(buildables, nameof(buildables));
            Assert.IsTrue(buildables.Any(), "The build list is empty.");

            var buildablesToBuild = buildables.Where(b => b.IsBuildRequired).ToList();

            // Only builders whose SupportedBuildableType equals one of typesToBuild will run.
            return BuildAsync(buildablesToBuild, typesToBuild);
        }
        
        /// <inheritdoc />
        public Task RebuildAsync(IEnumerable<IBuildable> buildables)
        {
            Assert.IsNotNull(buildables, nameof(buildables));
            Assert.IsTrue(buildables.Any(), "The build list is empty.");
           
            foreach (var buildable in buildables)
            {
                // Forcing the flag makes a rebuild process every given item whatever its previous
                // state.
                buildable.IsBuildRequired = true;
            }

            return BuildAllAsync(buildables);
        }

        private async Task BuildAllAsync(IEnumerable<IBuildable> buildables)
        {
            // ToList makes the call bind to the private List overload.
            await BuildAsync(buildables.ToList());
        }
        
        private async Task BuildAsync(List<IBuildable> buildables, params Type[] typesToBuild)
        {
            try
            {
                using (busyLockService.Get(GetType(), BusyLockArea.Building))
                {
                    // This is reset before any other step so that an early return or exception
                    // leaves it false.
                    buildSucceeded = false;

                    Application.Current.Dispatcher.InvokeIfRequired(() =>
                    {
                        if (Application.Current.MainWindow?.TaskbarItemInfo != null)
                        {
                            Application.Current.MainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Indeterminate;
                        }
                    });

                    // Only items that implement IDevicePortalObject are checked against the
                    // solutions.
                    foreach (var part in buildables.OfType<IDevicePortalObject>())
                    {
                        if (solutionsService.GetReferencedSolutionParts(part).Any(IsNotInAnySolution))
                        {
                            messageService.AddMessage("Build Warning", "Project is not part of any solution.", LogLevel.Warning);

                            // This return happens inside the try block, so the finally block still
                            // fires Changed and clears the taskbar. No exception is raised, and
                            // buildSucceeded stays false, which makes BuildAndDeployAsync skip the
                            // deploy.
                            return;
                        }
                    }

                    await PerformStuffAsync(buildables, (builder, buildablesWithBuilder) => builder.BuildAsync(buildablesWithBuilder), typesToBuild);

                    buildSucceeded = true;
                }
            }
            catch (BusyLockException ex)
            {
                // The lock failure is wrapped with a readable message, reported at Info level and
                // thrown to the caller.
                var busyLockException = new Exception("An operation is still running.", ex);

                HandleException(busyLockException, LogLevel.Info);

                throw busyLockException;
            }
            catch (ExternalToolNotFoundException ex)
            {
                // A missing external tool is reported as a warning and swallowed, so the task
                // completes normally with buildSucceeded still false.
                HandleException(ex, LogLevel.Warning);
            }
            catch (AggregateException ex)
            {
                // Only the first inner exception is reported, and when one is present it is thrown
                // in place of the aggregate.
                HandleException(ex.InnerException, LogLevel.Critical);

                if (ex.InnerException != null)
                {
                    // Rethrow the given exception since we handled the AggregateException 
                    throw ex.InnerException;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, LogLevel.Critical);

                throw;
            }
            finally
            {
                // Notify listeners about the build change
                FireChangedEvent();

                // Invoke runs the reset synchronously on the UI thread. This step runs on every
                // exit path, including the solution-check return.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (Application.Current.MainWindow?.TaskbarItemInfo != null)
                    {
                        Application.Current.MainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;
                    }
                });
            }
        }

        /// <inheritdoc />
        public async Task BuildAndDeployAsync(string ipAddress, IEnumerable<IBuildable> buildables)
        {
            var buildablesList = buildables.ToList();

            if (buildablesList.Any(b => b.IsBuildRequired))
            {
                // buildablesList is a List, so this binds to the private overload without the
                // IsBuildRequired filter. The whole list, unflagged items included, is passed to
                // the builders.
                await BuildAsync(buildablesList);

                // The build swallows some failures and returns early on the solution check, so
                // this flag rather than an exception decides whether deployment goes ahead.
                // Exceptions rethrown by the build propagate out of this method.
                if (!buildSucceeded)
                {
                    return;
                }
            }

            try
            {
                // Every item is deployed whether or not it was built. Only BuildPartException is
                // caught here, and any other exception reaches the caller.
                await PerformStuffAsync(buildablesList, (builder, buildablesWithBuilder) => builder.DeployAsync(ipAddress, buildablesWithBuilder));

                messageService.AddMessage("Deploy", ApplicationTexts.DeployCompletedMessage, LogLevel.Info);
            }
            catch (BuildPartException ex)
            {
                HandleBuildPartException(ex, LogLevel.Critical);
            }
        }

        /// <inheritdoc />
        public async Task RetrieveProjectAsync(string ipAddress, IEnumerable<IBuildable> buildables)
        {
            var buildablesList = buildables.ToList();

            try
            {
                // Only BuildPartException is reported, under a fixed title, and any other failure
                // propagates.
                await PerformStuffAsync(buildablesList, (builder, buildablesWithBuilder) => builder.RetrieveAsync(ipAddress, buildablesWithBuilder));
            }
            catch (BuildPartException ex)
            {
                HandleRetrieveException(ex, LogLevel.Critical);
            }
        }

        /// <inheritdoc />
        public async Task Clean(IEnumerable<IBuildable> buildables)
        {
            var buildablesToBuild = buildables.ToList();

            // An empty input returns without calling any builder.
            if (!buildablesToBuild.Any())
            {
                return;
            }

            foreach (var buildable in buildablesToBuild)
            {
                // Flagging the items means the next plain BuildAsync will include them.
                buildable.IsBuildRequired = true;
            }

            // Unlike a build, cleaning takes no busy lock and fires no Changed event.
            await PerformStuffAsync(buildablesToBuild, (builder, buildablesWithBuilder) => builder.Clean(buildablesWithBuilder));
        }

        /// <inheritdoc />
        public async Task CloseOpenProject(IEnumerable<IBuildable> buildables)
        {
            // There is no empty check here, because an empty list simply makes every builder skip.
            await PerformStuffAsync(buildables.ToList(), (builder, buildablesWithBuilder) => builder.CloseOpenProject(buildablesWithBuilder));
        }

        /// <summary>
        /// Each builder is awaited in turn, so an exception from one builder stops all the later
        /// ones. A buildable can reach several builders if it is an instance of each of their
        /// supported types.
        /// </summary>
        private async Task PerformStuffAsync(List<IBuildable> buildables, Func<IBuilder, IEnumerable<IBuildable>, Task> performStuffFunction, params Type[] typesToBuild)
        {
            foreach (var builder in builders)
            {
                // The type filter needs an exact match, while the item filter below also accepts
                // subclasses. For example, with typesToBuild {A}, a builder for type B is skipped,
                // and a builder for A receives instances of A and of its subclasses.
                if (typesToBuild != null && typesToBuild.Any() && typesToBuild.All(type => type != builder.SupportedBuildableType))
                {
                    continue;
                }

                var buildablesWithBuilder = buildables.Where(buildable => builder.SupportedBuildableType.IsInstanceOfType(buildable)).ToList();

                if (!buildablesWithBuilder.Any())
                {
                    continue;
                }

                await performStuffFunction(builder, buildablesWithBuilder);
            }
        }

        private void HandleException(Exception ex, LogLevel messageLevel = LogLevel.Critical)
        {
            // The log entry is always written at error level, while messageLevel only sets the
            // level of the posted user message.
            logger.Error(BuildServiceStrings.GeneralBuildExceptionTitle, ex);

            messageService.AddMessage(BuildServiceStrings.GeneralBuildExceptionTitle, ex.Message, messageLevel);
        }

        private void HandleBuildPartException(Exception ex, LogLevel messageLevel = LogLevel.Critical)
        {
            logger.Error(BuildServiceStrings.BuildPartExceptionTitle, ex);

            messageService.AddMessage(BuildServiceStrings.BuildPartExceptionTitle, ex.Message, messageLevel);
        }

        /// <summary>
        /// The retrieve path uses a fixed literal title instead of a BuildServiceStrings entry.
        /// </summary>
        private void HandleRetrieveException(Exception ex, LogLevel messageLevel = LogLevel.Critical)
        {
            logger.Error("Retrieve Project Error", ex);

            messageService.AddMessage("Retrieve Project Error", ex.Message, messageLevel);
        }

        private void FireChangedEvent()
        {
            // The null-conditional call skips firing when there are no subscribers.
            Changed?.Fire(this, EventArgs.Empty);
        }

        /// <inheritdoc />
        public event EventHandler Changed;

        private bool IsNotInAnySolution(SolutionPart solutionPart)
        {
            // Deleted parts never block a build. Only a live part that is not fully connected
            // counts as outside every solution.
            return !solutionPart.IsDeleted && !solutionsService.AreAllSolutionPartsConnected(solutionPart);
        }
    }
}
