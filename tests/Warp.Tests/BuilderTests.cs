/*
 * Drives BuildCommand, RebuildCommand and BuildService against fakes and checks the calls they
 * make: saving, restore points, build or rebuild, log messages, and which buildables each builder
 * deploys. The Commands helper supplies the commands' service dependencies, keeping the fakes that
 * tests inspect and passing fresh ones for the rest. PanelBuildable records every IsBuilding
 * assignment, so a test can see the order in which a command flags a build.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Cinch;
using TelriRa.AutomationPortal.Api.Archive;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.BusyLockService;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Builder.Private;
using TelriRa.Common.Messages;
using Xunit;
using ApiLogger = TelriRa.AutomationPortal.Api.Logging.ILoggerFacade;

namespace Warp.Tests
{
    /// <summary>Generate, regenerate and deploy through the build service.</summary>
    public class BuilderTests
    {
        /// <summary>
        /// A minimal IBuildable whose IsBuildRequired defaults to true and whose PropertyChanged is
        /// never raised here.
        /// </summary>
        private class PanelBuildable : IBuildable
        {
            public readonly List<bool> BuildingStates = new List<bool>();

            public event PropertyChangedEventHandler PropertyChanged;

            public Guid Id { get; } = Guid.NewGuid();

            public bool IsBuildRequired { get; set; } = true;

            /// <summary>
            /// The setter appends each assignment and the getter returns the latest one, or false
            /// before any assignment.
            /// </summary>
            public bool IsBuilding
            {
                get => BuildingStates.LastOrDefault();
                set => BuildingStates.Add(value);
            }

            public bool IsLocked { get; set; }

            public void DeleteBuildFiles(string projectPath)
            {
            }

            public string GetGenerateWarningText() => "warning";
        }

        /// <summary>
        /// Derives from PanelBuildable, so a controller is also an instance of the panel type; the
        /// deploy test relies on that.
        /// </summary>
        private class ControllerBuildable : PanelBuildable
        {
        }

        private sealed class Commands
        {
            public readonly Fake<IProjectOperationsService> Operations = new Fake<IProjectOperationsService>();
            public readonly Fake<IBuildService> Build = new Fake<IBuildService>();
            public readonly Fake<IRestorePointService> RestorePoints = new Fake<IRestorePointService>();
            public readonly Fake<IMessageService> Messages = new Fake<IMessageService>();
            /// <summary>
            /// Answers true for HasProjectName; no other member of these fakes is configured here.
            /// </summary>
            public readonly Fake<IProjectPropertiesService> Properties = new Fake<IProjectPropertiesService>().On("get_HasProjectName", _ => true);

            /// <summary>
            /// Passes the fakes in the constructors' parameter order; the caller's lambda adds the
            /// buildables getter, which the constructors take between the properties and message
            /// services.
            /// </summary>
            public T Create<T>(Func<ApiLogger, IProjectOperationsService, IBuildService, IMessageBoxService, IProjectPropertiesService, IMessageService,
                IRememberChoiceMessageBoxService, IRestorePointService, IBusyLockService, T> create)
            {
                return create(new Fake<ApiLogger>().Object, Operations.Object, Build.Object, new Fake<IMessageBoxService>().Object, Properties.Object,
                    Messages.Object, new Fake<IRememberChoiceMessageBoxService>().Object, RestorePoints.Object, new Fake<IBusyLockService>().Object);
            }
        }

        [Fact]
        public async Task GenerateSavesMakesARestorePointAndBuildsWithTheGivenBuilderTypes()
        {
            var commands = new Commands();
            var buildable = new PanelBuildable();
            var command = commands.Create((l, o, b, m, p, s, r, rp, bl) => new BuildCommand(l, o, b, m, p, () => new[] { buildable }, s, r, rp, bl));

            await command.ExecuteAsync(new[] { typeof(PanelBuildable) });

            Assert.Contains(commands.Operations.Calls, c => c.Name == "SaveProjectAsync");
            Assert.Contains(commands.RestorePoints.Calls, c => c.Name == "CreateRestorePointAsync");
            var build = commands.Build.Calls.Single(c => c.Name == "BuildAsync");
            Assert.Equal(new IBuildable[] { buildable }, ((IEnumerable<IBuildable>)build.Args[0]).ToArray());
            Assert.Equal(new[] { typeof(PanelBuildable) }, build.Args[1]);
            // The command flags the buildable as building before the build and clears the flag
            // afterwards, and assigns nothing else.
            Assert.Equal(new[] { true, false }, buildable.BuildingStates);
            // The third argument of AddMessage is the level; a successful generate logs at
            // Information.
            Assert.Contains(commands.Messages.Calls, c => c.Name == "AddMessage" && Equals(c.Args[2], LogLevel.Information));
        }

        [Fact]
        public async Task GenerateDoesNothingButWarnWhileABuildRuns()
        {
            var commands = new Commands();
            // While the build service reports a running build, the command neither saves nor
            // builds and logs a Warning instead.
            commands.Build.On("get_IsBuilding", _ => true);
            var command = commands.Create((l, o, b, m, p, s, r, rp, bl) => new BuildCommand(l, o, b, m, p, () => new[] { new PanelBuildable() }, s, r, rp, bl));

            await command.ExecuteAsync(Type.EmptyTypes);

            Assert.DoesNotContain(commands.Operations.Calls, c => c.Name == "SaveProjectAsync");
            Assert.DoesNotContain(commands.Build.Calls, c => c.Name == "BuildAsync");
            Assert.Contains(commands.Messages.Calls, c => c.Name == "AddMessage" && Equals(c.Args[2], LogLevel.Warning));
        }

        [Fact]
        public async Task RegenerateMakesARestorePointAndRebuilds()
        {
            var commands = new Commands();
            // IsBuildRequired is false, yet RebuildAsync is still expected to be called.
            var buildable = new PanelBuildable { IsBuildRequired = false };
            var command = commands.Create((l, o, b, m, p, s, r, rp, bl) =>
                new RebuildCommand(l, o, b, m, p, () => new[] { buildable }, s, r, new Fake<ISolutionsService>().Object, rp, bl));

            await command.ExecuteAsync();

            // The restore point is created once, with the single argument "Regenerate".
            Assert.Equal(new object[] { "Regenerate" }, commands.RestorePoints.Calls.Single(c => c.Name == "CreateRestorePointAsync").Args);
            Assert.Contains(commands.Build.Calls, c => c.Name == "RebuildAsync");
        }

        [Fact]
        public async Task DeployHandsEachBuilderOnlyTheBuildablesOfItsType()
        {
            var panelBuilder = new Fake<IBuilder>().On("get_SupportedBuildableType", _ => typeof(PanelBuildable));
            var controllerBuilder = new Fake<IBuilder>().On("get_SupportedBuildableType", _ => typeof(ControllerBuildable));
            // Both buildables are marked as not needing a build before deploying.
            var panel = new PanelBuildable { IsBuildRequired = false };
            var controller = new ControllerBuildable { IsBuildRequired = false };
            var service = new BuildService(new[] { controllerBuilder.Object, panelBuilder.Object }, new Fake<IMessageService>().Object,
                new Fake<ApiLogger>().Object, new Fake<ISolutionsService>().Object, new Fake<IBusyLockService>().Object);

            await service.BuildAndDeployAsync("127.0.0.1", new[] { panel, controller });

            var controllerDeploy = controllerBuilder.Calls.Single(c => c.Name == "DeployAsync");
            Assert.Equal("127.0.0.1", controllerDeploy.Args[0]);
            Assert.Equal(new IBuildable[] { controller }, ((IEnumerable<IBuildable>)controllerDeploy.Args[1]).ToArray());
            // Buildables go to each builder by type compatibility: the controller builder gets
            // only the controller, while the panel builder gets both, because ControllerBuildable
            // derives from PanelBuildable.
            Assert.Equal(new IBuildable[] { panel, controller }, ((IEnumerable<IBuildable>)panelBuilder.Calls.Single(c => c.Name == "DeployAsync").Args[1]).ToArray());
        }
    }
}
