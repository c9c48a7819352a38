/*
 * Runs the CODESYS project builder with every collaborator replaced by a Fake, and checks that
 * cleaning a buildable closes its project in the CODESYS service and removes the buildable's
 * folder from disk. The constructor wires one chain. The plugin service hands out a channel whose
 * Service is the recorded codesys fake, and the project properties report a fresh temporary
 * project path. The builder therefore resolves the buildable's relative FilePath against that
 * path. Each test gets its own instance and so its own path.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cinch;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.AutomationPortal.Api.Variables;
using TelriRa.CoDeSysDeviceTypePlugin;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Api.Connections;
using TelriRa.CoDeSysDeviceTypePlugin.Script;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.Common.Messages;
using TelriRa.CommonSystemServices.IO;
using TelriRa.CommonSystemServices.Registry;
using Xunit;

namespace CoDeSys.Tests
{
    /// <summary>
    /// The CODESYS project builder (IBuilder) against a CODESYS faked in-process. Generating and deploying are not run here:
    /// they make ConnectionObject arrays and cast to IOObject / IDevicePortalObject, portal types that Mono cannot load (WPF brush).
    /// </summary>
    public class BuilderTests
    {
        /// <summary>
        /// Unique per test, because xUnit constructs the class anew for each test. The "N" format
        /// gives 32 hex digits without hyphens, so the folder name holds no separators.
        /// </summary>
        private readonly string projectPath = Path.Combine(Path.GetTempPath(), "warp-" + Guid.NewGuid().ToString("N"));
        private readonly Fake<IPortalApplicationService> codesys = new Fake<IPortalApplicationService>();
        private readonly Fake<ICoDeSysBuildable> buildable = new Fake<ICoDeSysBuildable>();
        private readonly IBuilder builder;

        public BuilderTests()
        {
            // Relative path. The test below expects the plc folder beneath projectPath to be the
            // one that Clean removes.
            buildable.On("get_FilePath", Path.Combine("plc", "plc.project"));
            // The plugin service answers with this channel whatever path and flags are passed, so
            // every lookup the builder makes reaches the same codesys fake.
            var channel = new Fake<IPluginCommunicationChannel>().On("get_Service", codesys.Object);
            var plugin = new Fake<IPluginService>().On("GetPluginCommunicationChannelFromPath", channel.Object);
            var project = new Fake<IProjectPropertiesService>().On("get_ProjectPath", projectPath);
            var settings = new Fake<IUserSettings>().Object;
            builder = new CoDeSysProjectBuilder(new Fake<ILoggerFacade>().Object, project.Object,
                new Fake<IRepository<IPortalObject>>().Object, new Fake<IProtocolNegotiator>().Object, new Fake<IFileService>().Object, plugin.Object,
                new ISoftControlConnection[0], new Fake<ICoDeSysDevDescFileService>().Object, new Fake<ISolutionsService>().Object, new Fake<IVariableService>().Object,
                new Fake<IMessageService>().Object, new Fake<IRememberChoiceMessageBoxService>().Object, new Fake<IMessageBoxService>().Object,
                new Fake<IStationNumberValidator>().Object, new Fake<ISolutionBuilder>().Object, new Fake<IInstalledSoftwareService>().Object, settings,
                new Fake<IIOService>().Object, new CoDeSysScriptObjectProvider(plugin.Object, new Fake<IDeviceResourceService>().Object, settings, project.Object),
                new IConnectionDtoProvider[0]);
        }

        [Fact]
        public async Task CleanClosesTheProjectAndDeletesItsFolder()
        {
            Directory.CreateDirectory(Path.Combine(projectPath, "plc"));

            await builder.Clean(new[] { buildable.Object });

            // This is an exact match. Property reads are not recorded by Fake, but any other
            // method call on the service during Clean, or a second CloseProject, fails this
            // assertion.
            Assert.Equal(new[] { "CloseProject()" }, codesys.Calls);
            Assert.False(Directory.Exists(Path.Combine(projectPath, "plc")));
        }
    }
}
