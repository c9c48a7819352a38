/*
 * Tests how PluginService picks, saves, closes and relocates projects across several running
 * CODESYS instances. Each Codesys call registers a process with the next id, along with a recorded
 * IPortalApplicationService stored under the pipe name derived from that id. TestPluginService
 * resolves pipes through the same dictionary, so the service reaches the fake that belongs to the
 * process it chose. The startable and project-properties fakes read the shared lists lazily, so
 * instances added after construction are still seen. Paths under WarpProject count as part of the
 * project; others are foreign.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cinch;
using Portal.Api.Contract;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.CoDeSysDeviceTypePlugin;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.Common.Messages;
using TelriRa.CommonSystemServices.IO;
using Xunit;
using LogLevel = TelriRa.Common.Messages.LogLevel;

namespace CoDeSys.Tests
{
    /// <summary>
    /// The portal's side of the pipe (PluginService) against running CODESYS instances faked in-process.
    /// </summary>
    public class PluginServiceTests
    {
        /// <summary>
        /// Used only as a path prefix; these tests never create it on disk.
        /// </summary>
        private static readonly string WarpProject = Path.Combine(Path.GetTempPath(), "warp");

        private readonly List<Fake<IProcess>> processes = new List<Fake<IProcess>>();
        private readonly Dictionary<string, Fake<IPortalApplicationService>> instances = new Dictionary<string, Fake<IPortalApplicationService>>();
        private readonly Fake<IMessageService> messages = new Fake<IMessageService>();
        private readonly Fake<IMessageBoxService> messageBox = new Fake<IMessageBoxService>();
        private readonly Fake<IDirectoryService> directories = new Fake<IDirectoryService>();
        private readonly TestPluginService service;

        public PluginServiceTests()
        {
            // The lambda runs on every read, so processes added by later Codesys calls are
            // included.
            var startable = new Fake<ICoDeSysStartable>().On("get_RunningProcesses", a => processes.Select(p => p.Object).ToArray());
            // A plain string-prefix test. A null second argument falls back to WarpProject.
            var project = new Fake<IProjectPropertiesService>().On("ExternalProjectIsPartOfWarpProject", a => ((string)a[0]).StartsWith((string)a[1] ?? WarpProject));
            service = new TestPluginService(messages.Object, messageBox.Object, startable.Object, project.Object, directories.Object, new Fake<ILoggerFacade>().Object, instances);
        }

        /// <summary>A running CODESYS with a project open at the path.</summary>
        private Fake<IPortalApplicationService> Codesys(string projectPath, bool dirty = false)
        {
            // Ids start at 1 and follow registration order, so the first instance created is
            // process 1.
            var id = processes.Count + 1;
            processes.Add(new Fake<IProcess>().On("get_ProcessName", "CODESYS").On("get_Id", id));
            var codesys = new Fake<IPortalApplicationService>().On("GetProjectPath", projectPath).On("IsProjectDirty", dirty);
            // The key must match the name PluginService derives from the process name and id, so
            // that the channel it opens reaches this instance.
            instances[PipeNames.GetPortalPipeName("CODESYS", id)] = codesys;
            return codesys;
        }

        [Fact]
        public void ConnectsToTheCodesysThatHasTheProjectOpen()
        {
            var path = Path.Combine(WarpProject, "b", "b.project");
            var other = Codesys(Path.Combine(WarpProject, "a", "a.project"));
            var owner = Codesys(path);

            var channel = service.GetPluginCommunicationChannelFromPath(path, true, true);

            Assert.Same(owner.Object, channel.Service);
            // Finding the owner must neither save nor close the project of the other instance.
            Assert.DoesNotContain(other.Calls, c => c.StartsWith("SaveProject") || c.StartsWith("CloseProject"));
        }

        [Fact]
        public void ReusesTheFirstCodesysAndClosesItsProjectWhenNotSaving()
        {
            var first = Codesys(Path.Combine(WarpProject, "a", "a.project"));

            // No instance has new.project open, so the service has to fall back to the single
            // running instance and close what it had open.
            var channel = service.GetPluginCommunicationChannelFromPath(Path.Combine(WarpProject, "new.project"), true, false);

            Assert.Same(first.Object, channel.Service);
            Assert.Contains("CloseProject()", first.Calls);
        }

        [Fact]
        public async Task SavesOnlyChangedProjectsOfTheWarpProject()
        {
            var changed = Codesys(Path.Combine(WarpProject, "a", "a.project"), true);
            var unchanged = Codesys(Path.Combine(WarpProject, "b", "b.project"));
            var foreign = Codesys(Path.Combine(Path.GetTempPath(), "elsewhere", "c.project"), true);

            // changed is dirty and inside the project, unchanged is clean, and foreign is dirty
            // but outside it. Only the first should get SaveProject.
            await service.SaveOpenProjectAsync();

            Assert.Contains("SaveProject()", changed.Calls);
            Assert.DoesNotContain("SaveProject()", unchanged.Calls);
            Assert.DoesNotContain("SaveProject()", foreign.Calls);
        }

        [Fact]
        public async Task AsksBeforeSavingAChangedForeignProjectAndClosesAll()
        {
            // Every yes/no question is answered Yes, so a foreign project that is asked about gets
            // saved.
            messageBox.On("ShowYesNo", CustomDialogResults.Yes);
            var foreign = Codesys(Path.Combine(Path.GetTempPath(), "elsewhere", "c.project"), true);
            var own = Codesys(Path.Combine(WarpProject, "a", "a.project"), true);

            await service.CloseOpenProjectAsync();

            // Only the foreign dirty project triggers a question. The own dirty project is closed
            // without a question and without being saved.
            Assert.Single(messageBox.Calls);
            // Filtering on names ending in Project() drops GetProjectPath() and IsProjectDirty(),
            // and keeps only the save and close calls in their order.
            Assert.Equal(new[] { "SaveProject()", "CloseProject()" }, foreign.Calls.Where(c => c.EndsWith("Project()")));
            Assert.Equal(new[] { "CloseProject()" }, own.Calls.Where(c => c.EndsWith("Project()")));
        }

        [Fact]
        public async Task SavesAsIntoATemporaryFolderThenMovesIt()
        {
            var newProject = Path.Combine(Path.GetTempPath(), "warp2");
            // GetTemporaryDirectory answers with this path for any argument. It lies inside the
            // target folder, and its parent tmp is the folder that gets deleted.
            var temp = Path.Combine(newProject, "a", "tmp", "x");
            directories.On("GetTemporaryDirectory", temp);
            var codesys = Codesys(Path.Combine(WarpProject, "a", "a.project"), true);

            await service.SaveOpenProjectAsAsync(WarpProject, newProject);

            // SkipWhile drops the path and dirty queries before the save. After that, exactly two
            // calls must follow: a save into temp under the original file name, then a close.
            Assert.Equal(new[] { $"SaveProjectAs({Path.Combine(temp, "a.project")})", "CloseProject()" }, codesys.Calls.SkipWhile(c => !c.StartsWith("SaveProjectAs")));
            // Trace: folder a under WarpProject maps to newProject/a. A temp folder is requested
            // there, the saved files are copied from temp into newProject/a, and temp's parent
            // newProject/a/tmp is deleted.
            Assert.Equal(new[] { $"GetTemporaryDirectory({Path.Combine(newProject, "a")})", $"CopyAsync({temp},{Path.Combine(newProject, "a")})", $"Delete({Path.GetDirectoryName(temp)})" }, directories.Calls);
        }

        [Fact]
        public void ReportsCodesysSuccessAsSuccess()
        {
            // The contract's LogLevel is written out in full because the alias maps LogLevel to
            // the portal's message enum. The test checks that Success carries over between the two
            // enums.
            service.ProgressMessage(new LogMessage { Message = "built", LogLevel = TelriRa.CoDeSysPlugin.Contract.LogLevel.Success });

            Assert.Equal($"AddMessage(CODESYS,built,{LogLevel.Success})", Assert.Single(messages.Calls));
        }

        private sealed class TestPluginService : PluginService
        {
            private readonly Dictionary<string, Fake<IPortalApplicationService>> instances;

            public TestPluginService(IMessageService messageService, IMessageBoxService messageBoxService, ICoDeSysStartable startable, IProjectPropertiesService projectPropertiesService,
                IDirectoryService directoryService, ILoggerFacade loggerFacade, Dictionary<string, Fake<IPortalApplicationService>> instances)
                : base(messageService, messageBoxService, startable, projectPropertiesService, directoryService, loggerFacade)
            {
                this.instances = instances;
            }

            /// <summary>
            /// Creates a new channel fake per call, so no real pipe is opened. An unregistered pipe
            /// name throws KeyNotFoundException from the dictionary.
            /// </summary>
            protected override IPluginCommunicationChannel CreateChannel(string pipe) =>
                new Fake<IPluginCommunicationChannel>().On("get_Service", instances[pipe].Object).Object;
        }
    }
}
