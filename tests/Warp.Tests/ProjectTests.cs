/*
 * Tests project handling on the real file system under a per-test temporary root.
 * ProjectOperationsService and ProjectPropertiesService are wired with a real ProjectAwareService
 * and DirectoryService, and the remaining dependencies are fakes whose Calls the tests inspect.
 * The archive and restore point tests build a project folder on disk and run ProjectArchiveService
 * and RestorePointService against it. RestorePointService takes the same archive service and
 * operations fake, so its archives and project reopenings show up in one place. The last test
 * covers StringVariablesService with a single provider fake.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cinch;
using TelriRa.AutomationPortal;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Naming;
using TelriRa.AutomationPortal.Api.Progress;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.AutomationPortal.Api.StringTemplate;
using TelriRa.AutomationPortal.Archive.Private.Services;
using TelriRa.AutomationPortal.Data;
using TelriRa.AutomationPortal.ExternalToolProjects;
using TelriRa.AutomationPortal.IO;
using TelriRa.AutomationPortal.Project;
using TelriRa.AutomationPortal.Project.Private.Services;
using TelriRa.AutomationPortal.Ribbon;
using TelriRa.AutomationPortal.StringTemplate;
using TelriRa.AutomationPortal.Workspace;
using TelriRa.Common.Messages;
using TelriRa.Common.Project;
using TelriRa.CommonSystemServices.IO;
using Xunit;
using ApiLogger = TelriRa.AutomationPortal.Api.Logging.ILoggerFacade;
using PrismLogger = Microsoft.Practices.Prism.Logging.ILoggerFacade;

namespace Warp.Tests
{
    /// <summary>Project operations and properties, archives, restore points, directory backup.</summary>
    public class ProjectTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own uniquely named root, and Dispose deletes it with all its
        /// contents.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "warp-shellb-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Bundles the real services with the fakes the tests configure or inspect, and passes one
        /// repository fake to both services.
        /// </summary>
        private sealed class Project
        {
            public readonly Fake<IProjectParser> Parser = new Fake<IProjectParser>();
            public readonly Fake<IRecentProjectService> Recent = new Fake<IRecentProjectService>();
            public readonly Fake<IDirtyService> Dirty = new Fake<IDirtyService>();
            public readonly Fake<IMessageBoxService> MessageBox = new Fake<IMessageBoxService>();
            public readonly Fake<IBuildService> Build = new Fake<IBuildService>();
            public readonly Fake<IProjectAware> Aware = new Fake<IProjectAware>();
            public readonly Fake<IVerifySolutionDevices> Verify = new Fake<IVerifySolutionDevices>();
            public readonly ProjectPropertiesService Properties;
            public readonly ProjectOperationsService Operations;

            public Project()
            {
                // The aware service starts with no listeners, and the Aware fake is registered so
                // that the project notifications are recorded in its Calls.
                var awareService = new ProjectAwareService(new IProjectAware[0]);
                awareService.Register(Aware.Object);
                var repository = new Fake<IRepository<IPortalObject>>().Object;
                Properties = new ProjectPropertiesService(new Fake<PrismLogger>().Object, repository, new Fake<IUniqueNameCreator>().Object,
                    awareService, new DirectoryService(), new Fake<IMainWindowService>().Object);
                // Operations receives the same Properties instance, so the name and path it sets
                // can be read back through Properties.
                Operations = new ProjectOperationsService(new Fake<PrismLogger>().Object, Properties, Parser.Object, Recent.Object, MessageBox.Object,
                    Dirty.Object, new Fake<IBackstageService>().Object, repository, awareService, new Fake<IMessageService>().Object, Verify.Object,
                    Build.Object, new Fake<IExternalToolProjectsService>().Object);
            }
        }

        [Fact]
        public async Task ASavedProjectClosesAndOpensAgainUnderItsNameAndPath()
        {
            var project = new Project();

            // The new project is expected to live in root/Plant with its project file named
            // Plant.warp.
            project.Operations.CreateNewProject("Plant", root);
            await project.Operations.SaveProjectAsync();
            // IsDirty has no handler and answers false, so closing needs no prompt and succeeds.
            Assert.True(await project.Operations.CloseProjectAsync());
            Assert.False(project.Properties.IsProjectOpen);

            var file = Path.Combine(root, "Plant", "Plant.warp");
            await project.Operations.OpenProjectAsync(file);

            // The parser receives the project folder and the project name, not the path of the
            // .warp file.
            Assert.Equal(new object[] { Path.Combine(root, "Plant"), "Plant" }, project.Parser.Calls.Single(c => c.Name == "SaveProjectAsync").Args);
            Assert.Equal(file, project.Parser.Calls.Single(c => c.Name == "OpenProjectAsync").Args[0]);
            Assert.Equal(new[] { "Plant", Path.Combine(root, "Plant") }, new[] { project.Properties.ProjectName, project.Properties.ProjectPath });
            // Exactly two calls reach the recent-projects fake, and both carry the .warp path.
            Assert.Equal(new[] { file, file }, project.Recent.Calls.Select(c => (string)c.Args[0]));
            // Creating the project already counts as an opening, which is why ProjectOpened
            // appears twice.
            Assert.Equal(new[] { "ProjectOpened", "ProjectClosing", "ProjectClosed", "ProjectOpened" }, project.Aware.Calls.Select(c => c.Name));
            Assert.Contains(project.Verify.Calls, c => c.Name == "VerifyAllDevices");
        }

        [Fact]
        public async Task ADirtyProjectStaysOpenWhenTheUserCancelsClosing()
        {
            var project = new Project();
            // A dirty project makes closing ask Yes/No/Cancel, and the answer Cancel must stop the
            // close.
            project.Dirty.On("get_IsDirty", _ => true);
            project.MessageBox.On("ShowYesNoCancel", _ => CustomDialogResults.Cancel);
            project.Operations.CreateNewProject("Plant", root);

            Assert.False(await project.Operations.CloseProjectAsync());
            Assert.True(project.Properties.IsProjectOpen);
        }

        [Fact]
        public async Task SavingIsRefusedWhileABuildRuns()
        {
            var project = new Project();
            // While IsBuilding is true, the save must not reach the parser and must show an error
            // instead.
            project.Build.On("get_IsBuilding", _ => true);
            project.Operations.CreateNewProject("Plant", root);

            await project.Operations.SaveProjectAsync();

            Assert.DoesNotContain(project.Parser.Calls, c => c.Name == "SaveProjectAsync");
            Assert.Contains(project.MessageBox.Calls, c => c.Name == "ShowError");
        }

        /// <summary>
        /// The properties fake reports the given path and the name "Plant". CloseProjectAsync needs
        /// a handler because Empty would answer Task&lt;bool&gt; with false, which reports a failed
        /// close.
        /// </summary>
        private (ProjectArchiveService Archive, Fake<IProjectOperationsService> Operations) CreateArchiveService(string projectPath)
        {
            var properties = new Fake<IProjectPropertiesService>().On("get_ProjectPath", _ => projectPath).On("get_ProjectName", _ => "Plant");
            var operations = new Fake<IProjectOperationsService>().On("CloseProjectAsync", _ => Task.FromResult(true));
            var resources = new Fake<IDeviceResourceService>().On("get_ResourcePath", _ => Path.Combine(root, "resources"));
            var archive = new ProjectArchiveService(properties.Object, new Fake<IRepository<IPortalObject>>().Object, resources.Object,
                new Fake<IMessageService>().Object, operations.Object, new Fake<IDeviceService>().Object, new Fake<IMessageBoxService>().Object,
                null, new Fake<IProgressService>().Object);
            return (archive, operations);
        }

        /// <summary>
        /// Builds root/Plant with a project file, a.txt holding "first", and one existing restore
        /// point archive, RestorePoints/old.warparchive.
        /// </summary>
        private string CreateProjectFolder()
        {
            var project = Path.Combine(root, "Plant");
            Directory.CreateDirectory(Path.Combine(project, "RestorePoints"));
            File.WriteAllText(Path.Combine(project, "Plant.warp"), "settings");
            File.WriteAllText(Path.Combine(project, "a.txt"), "first");
            File.WriteAllText(Path.Combine(project, "RestorePoints", "old.warparchive"), "old");
            return project;
        }

        [Fact]
        public async Task AnArchiveHoldsTheRestorePointsOnlyWhenAskedAndOpensItsProjectWhenExtracted()
        {
            var project = CreateProjectFolder();
            var (archive, operations) = CreateArchiveService(project);
            var without = Path.Combine(root, "without.zip");
            var with = Path.Combine(root, "with.zip");

            // Judged by the assertions below, the third argument decides whether the RestorePoints
            // folder goes into the archive: without.zip leaves it out and with.zip includes it.
            await archive.CreateArchiveAsync(without, false, false);
            await archive.CreateArchiveAsync(with, false, true);
            // Opening the archive extracts it to root/copy and then asks the operations fake to
            // open the project found there.
            await archive.OpenArchiveAsync(with, Path.Combine(root, "copy"));

            // ExtractArchive only unpacks, so the one OpenProjectAsync call asserted below comes
            // from OpenArchiveAsync.
            archive.ExtractArchive(without, Path.Combine(root, "bare"));
            Assert.True(File.Exists(Path.Combine(root, "bare", "a.txt")));
            Assert.False(Directory.Exists(Path.Combine(root, "bare", "RestorePoints")));
            Assert.Equal("old", File.ReadAllText(Path.Combine(root, "copy", "RestorePoints", "old.warparchive")));
            Assert.Equal(Path.Combine(root, "copy", "Plant.warp"), operations.Calls.Single(c => c.Name == "OpenProjectAsync").Args[0]);
        }

        private RestorePointService CreateRestorePointService(ProjectArchiveService archive, Fake<IProjectOperationsService> operations, string projectPath)
        {
            var properties = new Fake<IProjectPropertiesService>().On("get_ProjectPath", _ => projectPath).On("get_ProjectName", _ => "Plant");
            var directoryService = new DirectoryService();
            var fileService = new FileService();
            // The real DirectoryService and FileService are shared with the
            // DirectoryBackupService, so restoring works on the real project folder.
            return new RestorePointService(archive, properties.Object, operations.Object, new Fake<IProjectAwareService>().Object,
                new Fake<IBuildService>().Object, new Fake<IRepository<IPortalObject>>().Object, new Fake<IMessageService>().Object,
                new Fake<IExtraTypesImportingSerializationService>().Object, new Fake<ApiLogger>().Object, directoryService, fileService,
                new DirectoryBackupService(directoryService, fileService, new Fake<ApiLogger>().Object));
        }

        [Fact]
        public async Task RestoringBringsBackTheProjectAsItWasAndKeepsTheRestorePoints()
        {
            var project = CreateProjectFolder();
            var (archive, operations) = CreateArchiveService(project);
            var service = CreateRestorePointService(archive, operations, project);

            // The restore point is taken while a.txt still holds "first" and b.txt does not exist.
            await service.CreateRestorePointAsync("Before");
            File.WriteAllText(Path.Combine(project, "a.txt"), "changed");
            File.WriteAllText(Path.Combine(project, "b.txt"), "new");
            await service.RestoreAsync(service.RestorePoints.Single());

            Assert.Equal("first", File.ReadAllText(Path.Combine(project, "a.txt")));
            // b.txt was created after the restore point, and it must be gone afterwards, so the
            // restore replaces the folder's contents rather than merging into them.
            Assert.False(File.Exists(Path.Combine(project, "b.txt")));
            // The restore point's own archive must survive the restore.
            Assert.True(File.Exists(service.RestorePoints.Single().ArchivePath));
            // Last is used because the operations fake may have been asked to open a project more
            // than once during the restore.
            Assert.Equal(Path.Combine(project, "Plant.warp"), operations.Calls.Last(c => c.Name == "OpenProjectAsync").Args[0]);
        }

        [Fact]
        public async Task DeletingARestorePointDeletesItsComment()
        {
            var project = CreateProjectFolder();
            var (archive, operations) = CreateArchiveService(project);
            var service = CreateRestorePointService(archive, operations, project);
            await service.CreateRestorePointAsync("Before");
            var restorePoint = service.RestorePoints.Single();
            // Setting the comment before deleting checks that the comment is removed along with
            // the archive: afterwards no file starting with "Before" may remain in RestorePoints.
            restorePoint.Comment = "before the change";

            service.Delete(restorePoint);

            Assert.Empty(Directory.GetFiles(Path.Combine(project, "RestorePoints"), "Before*"));
            Assert.Empty(service.RestorePoints);
        }

        [Fact]
        public void StringTemplatesExpandEnvironmentVariablesThenEveryProvider()
        {
            // The variable is set for the whole process and is not removed afterwards.
            Environment.SetEnvironmentVariable("WARP_SHELLB_PLANT", "Plant");
            var provider = new Fake<IStringVariableProvider>().On("ExpandVariables", args => ((string)args[0]).Replace("$part", (string)args[1]));

            // Expected trace: %WARP_SHELLB_PLANT% becomes "Plant", then the provider replaces
            // "$part" with its second argument, giving "Plant/Valve".
            var expanded = new StringVariablesService(new[] { provider.Object }).ExpandVariables("%WARP_SHELLB_PLANT%/$part", "Valve");

            Assert.Equal("Plant/Valve", expanded);
        }
    }
}
