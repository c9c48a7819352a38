/*
 * Runs the lifecycle of one project at a time: creating, opening, saving, save-as and closing. The
 * open flag, name, path and page size live in the shared ProjectPropertiesService rather than in
 * fields here. Opening and closing raise events around their state changes, and saving raises
 * ProjectSaving and then ProjectSaved after the parser has written the project file. Opening while
 * a project is open first goes through CloseProjectAsync, which can prompt the user and cancel the
 * open. Save-as changes the name and path first, then passes the previous path to SaveProjectAsync
 * so existing folders are copied to the new location before the files are written.
 */
namespace TelriRa.AutomationPortal.Project.Private.Services {
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Threading.Tasks;
    using Microsoft.Practices.Prism.Logging;
    using TelriRa.AutomationPortal.Api.IO;
    using TelriRa.AutomationPortal.Project;
    using TelriRa.Common.Messages;
    using TelriRa.AutomationPortal.IO;
    using TelriRa.AutomationPortal.Ribbon;
    using TelriRa.AutomationPortal.Workspace;
    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Project;
    using TelriRa.AutomationPortal.Api.Repository;
    using Cinch;
    using TelriRa.CommonSystemServices.Assertion;
    using TelriRa.Localization;
    using TelriRa.Brand;
    using TelriRa.AutomationPortal.Data;
    using TelriRa.AutomationPortal.Api.Builder;
    using TelriRa.AutomationPortal.ExternalToolProjects;

    /// <summary>
    /// Exported under both contracts, so code importing either IProjectOperationsService or
    /// IProjectFileService is given this class.
    /// </summary>
    [Export(typeof(IProjectOperationsService))]
    [Export(typeof(IProjectFileService))]
    class ProjectOperationsService: IProjectOperationsService, IProjectFileService {
        private readonly ILoggerFacade logger;
        private readonly ProjectPropertiesService projectPropertiesService;
        private readonly IProjectParser projectParser;
        private readonly IRecentProjectService recentProjectService;
        private readonly IMessageBoxService messageBoxService;
        private readonly IDirtyService dirtyService;
        private readonly IBackstageService backstageService;
        private readonly IRepository<IPortalObject> projectRepository;
        private readonly IProjectAwareService projectAwareService;
        private readonly IMessageService messageService;
        private readonly IVerifySolutionDevices verifySolutionDevices;
        private readonly IBuildService buildService;
        private readonly IExternalToolProjectsService externalToolProjectsService;

        [ImportingConstructor]
        public ProjectOperationsService(ILoggerFacade logger, ProjectPropertiesService projectPropertiesService, IProjectParser projectParser, IRecentProjectService recentProjectService, IMessageBoxService messageBoxService, IDirtyService dirtyService, IBackstageService backstageService, IRepository<IPortalObject> projectRepository, IProjectAwareService projectAwareService, IMessageService messageService, IVerifySolutionDevices verifySolutionDevices, IBuildService buildService, IExternalToolProjectsService externalToolProjectsService)
        {
            this.logger = logger;
            this.externalToolProjectsService = externalToolProjectsService;
            this.projectPropertiesService = projectPropertiesService;
            this.backstageService = backstageService;
            this.projectParser = projectParser;
            this.recentProjectService = recentProjectService;
            this.messageBoxService = messageBoxService;
            this.verifySolutionDevices = verifySolutionDevices;
            this.buildService = buildService;
            this.dirtyService = dirtyService;
            this.projectAwareService = projectAwareService;
            this.messageService = messageService;
            this.projectRepository = projectRepository;
        }

        public event EventHandler ProjectOpening;
        public event EventHandler ProjectOpened;
        public event EventHandler<ProjectOperationsEventArgs> ProjectSaving;
        public event EventHandler ProjectSaved;
        public event EventHandler ProjectClosed;

        /// <summary>
        /// The flag is stored in ProjectPropertiesService, so every holder of that service reads
        /// the same value; only this class's own methods set it through here.
        /// </summary>
        public bool IsProjectOpen
        {
            get
            {
                return this.projectPropertiesService.IsProjectOpen;
            }

            private set
            {
                this.projectPropertiesService.IsProjectOpen = value;
            }
        }

        /// <summary>
        /// A closed project never requires save-as; an open one does when the property service
        /// reports it has no name.
        /// </summary>
        public bool RequiresSaveAs
        {
            get
            {
                if (!this.IsProjectOpen)
                {
                    return false;
                }

                return !this.projectPropertiesService.HasProjectName;
            }
        }

        /// <summary>
        /// Produces an unnamed project with an empty path. SaveProjectAsync returns early on an
        /// empty path, so such a project can only be written through SaveProjectAsAsync. Unlike the
        /// named overload, it leaves the page size unchanged and clears the message list.
        /// </summary>
        public void CreateNewProject()
        {
            if (this.IsProjectOpen)
            {
                throw new InvalidOperationException("Project already open.");
            }

            logger.Info("Creating new project.");
            // Raised before the name and path are set, so opening handlers still see the previous
            // values.
            this.OnProjectOpening();
            this.projectPropertiesService.ProjectName = string.Empty;
            this.projectPropertiesService.ProjectPath = string.Empty;
            // The flag is set before ProjectOpened fires, so handlers of that event see the
            // project as open.
            this.IsProjectOpen = true;
            this.OnProjectOpened();
            this.messageService.ClearMessages();
        }

        /// <summary>
        /// Returns an empty string if the source file is missing. If the file is already under the
        /// project folder, its path is returned unchanged. Otherwise the file is copied into the
        /// given subfolder, overwriting any file of the same name. Example: project path C:\P\Demo,
        /// file D:\img\a.png and subfolder Images give C:\P\Demo\Images\a.png.
        /// </summary>
        public string CopyFileToProjectFolder(string filePath, string subfolder)
        {
            if (!File.Exists(filePath))
            {
                return string.Empty;
            }

            if (Path.GetFullPath(filePath).StartsWith(Path.GetFullPath(this.projectPropertiesService.ProjectPath)))
            {
                return filePath;
            }

            var containingDirectory = Path.Combine(this.projectPropertiesService.ProjectPath, subfolder);

            if (!Directory.Exists(containingDirectory))
            {
                Directory.CreateDirectory(containingDirectory);
            }

            var copiedFilePath = Path.Combine(containingDirectory, Path.GetFileName(filePath));

            // An IOException from the copy is ignored, and the destination path is returned
            // whether or not this copy wrote it.
            try
            {
                File.Copy(filePath, copiedFilePath, true);
            }
            catch(IOException)
            {
            }

            return copiedFilePath;
        }

        /// <summary>
        /// The project folder is the name joined under the path, so name Demo and path C:\Projects
        /// give C:\Projects\Demo. The page size is set to the same 2121 by 1500 defaults that
        /// CloseProjectAsync restores.
        /// </summary>
        public void CreateNewProject(string name, string path)
        {
            Assert.IsNotNullOrWhiteSpace(name, "name may not be empty");
            Assert.IsNotNullOrWhiteSpace(path, "path may not be empty");

            if (this.IsProjectOpen)
            {
                throw new InvalidOperationException("Project already open.");
            }

            logger.Info($"Creating new project. Name: {name}, Path: {path}");
            this.OnProjectOpening();
            this.projectPropertiesService.ProjectName = name;
            this.projectPropertiesService.ProjectPath = Path.Combine(path, name);
            this.projectPropertiesService.PageWidth = 2121.0;
            this.projectPropertiesService.PageHeight = 1500.0;
            this.IsProjectOpen = true;
            this.OnProjectOpened();
        }

        /// <summary>
        /// Name and path come from the file path: C:\P\Demo\Demo.ext gives name Demo and path
        /// C:\P\Demo. SaveProjectAsync rebuilds the same file path from these two values.
        /// </summary>
        public async Task OpenProjectAsync(string projectFilePath)
        {
            Assert.IsNotNullOrWhiteSpace(projectFilePath, "projectFilePath can not be empty");

            logger.Info($"Opening project: {projectFilePath}.");

            // A false result from closing (cancelled, build running, or save-as not completed)
            // ends the open quietly, leaving the current project as it was.
            if (this.IsProjectOpen)
            {
                if (!await this.CloseProjectAsync())
                {
                    return;
                }
            }

            this.OnProjectOpening();
            this.projectPropertiesService.ProjectName = Path.GetFileNameWithoutExtension(projectFilePath);
            this.projectPropertiesService.ProjectPath = Path.GetDirectoryName(projectFilePath);

            // Name and path are set before parsing. If the parser throws, they stay changed while
            // IsProjectOpen stays false and the recent list is not updated.
            await this.projectParser.OpenProjectAsync(projectFilePath);

            this.recentProjectService.AddRecentProject(projectFilePath);

            this.IsProjectOpen = true;
            this.OnProjectOpened();

            // Devices are verified only after ProjectOpened has been raised, once the parsed
            // content is in place.
            this.verifySolutionDevices.VerifyAllDevices();
        }
        /// <summary>
        /// Returns false without touching the name or path while a build runs. The old path is
        /// captured before it is overwritten so the save can copy content from it. Returns true
        /// once SaveProjectAsync has run, whether or not that method returned early. If the old
        /// path was empty, as after the parameterless CreateNewProject, no copying happens and this
        /// acts as a plain save.
        /// </summary>
        public async Task<bool> SaveProjectAsAsync(string name, string path)
        {
            if (!this.IsProjectOpen)
            {
                throw new InvalidOperationException("No project is open.");
            }

            if (this.buildService.IsBuilding)
            {
                this.messageBoxService.ShowError(ApplicationTexts.SaveProjectWhileBuildingError);
                return false;
            }

            var oldProjectPath = this.projectPropertiesService.ProjectPath;

            this.projectPropertiesService.ProjectName = name;
            this.projectPropertiesService.ProjectPath = Path.Combine(path, name);

            await this.SaveProjectAsync(oldProjectPath);

            return true;
        }
        /// <summary>
        /// The empty-path check comes before the build check, so an unnamed project returns
        /// silently, without the build error dialog.
        /// </summary>
        public async Task SaveProjectAsync(string oldProjectPath = null)
        {
            if (!this.IsProjectOpen)
            {
                throw new InvalidOperationException("No project is open.");
            }

            if (string.IsNullOrEmpty(this.projectPropertiesService.ProjectPath))
            {
                return;
            }

            if (this.buildService.IsBuilding)
            {
                this.messageBoxService.ShowError(ApplicationTexts.SaveProjectWhileBuildingError);
                return;
            }

            // Only a save-as copies folders. CopyDirectory skips any destination that already
            // exists, so content already at the new location is kept.
            if (!string.IsNullOrEmpty(oldProjectPath))
            {
                this.CopyDirectory(Path.Combine(oldProjectPath, Texts.SolutionFileSubdirectory), Path.Combine(this.projectPropertiesService.ProjectPath, Texts.SolutionFileSubdirectory));
                this.CopyDirectory(Path.Combine(oldProjectPath, Texts.GeneratedContentSubdirectory), Path.Combine(this.projectPropertiesService.ProjectPath, Texts.GeneratedContentSubdirectory));

                // For each file path, only its directory part is copied. A file in the project
                // root, such as logo.png, has an empty directory and is skipped. For an absolute
                // path, Path.Combine returns that path for both sides, so the destination already
                // exists and nothing is copied.
                foreach (var ioObject in this.projectRepository.GetOfType<IHaveFilePaths>())
                {
                    foreach (var filePath in ioObject.FilePaths)
                    {
                        var directory = Path.GetDirectoryName(filePath);

                        if (!string.IsNullOrEmpty(directory))
                        {
                            this.CopyDirectory(Path.Combine(oldProjectPath, directory), Path.Combine(this.projectPropertiesService.ProjectPath, directory));
                        }
                    }
                }

                // External tool projects are saved with SaveAllAs on save-as and with SaveAll
                // otherwise, so each save runs exactly one of the two.
                await this.externalToolProjectsService.SaveAllAs(oldProjectPath, this.projectPropertiesService.ProjectPath);
            }

            logger.Info("Saving project.");

            var name = this.projectPropertiesService.ProjectName;
            var location = this.projectPropertiesService.ProjectPath;

            if (object.ReferenceEquals(this.projectRepository, null) == false)
            {
                // Each file owner writes its own files before the parser writes the project file.
                foreach (var saveable in this.projectRepository.GetOfType<IProjectFileOwner>())
                {
                    saveable.SaveProjectFiles(this, this.projectPropertiesService);
                }
            }

            await this.projectParser.SaveProjectAsync(location, name);

            if (string.IsNullOrEmpty(oldProjectPath))
            {
                await this.externalToolProjectsService.SaveAll();
            }
            
            // Example: location C:\P\Demo and name Demo give C:\P\Demo\Demo plus the brand's
            // project extension.
            var fileName = Path.Combine(location, name) + ApplicationBrandTexts.ProjectFileExtension;

            // Despite its name, ProjectSaving fires after all files are written. It is followed by
            // the recent-list update and then ProjectSaved.
            this.OnProjectSaving(fileName);
            this.recentProjectService.AddRecentProject(fileName);
            this.OnProjectSaved();
        }

        /// <summary>
        /// Answering No returns false. Otherwise the backstage project tab is opened and awaited,
        /// and the result is true only if the project then has a name.
        /// </summary>
        public async Task<bool> ConfirmSaveNewProjectAsync()
        {
            if (this.messageBoxService.ShowYesNo(ApplicationTexts.ProjectNeedsToBeSavedQuestion, ApplicationTexts.SaveProjectTitle, CustomDialogIcons.Question) == CustomDialogResults.No)
            {
                return false;
            }

            await this.backstageService.OpenAsync(Texts.ProjectTabHeader);

            return !this.RequiresSaveAs;
        }

        /// <summary>
        /// Returns true at once when nothing is open, and false while a build runs. Saving is
        /// offered when the dirty service or the external tool projects report unsaved work. Cancel
        /// aborts the close, and No closes without saving.
        /// </summary>
        public async Task<bool> CloseProjectAsync()
        {
            if (!this.IsProjectOpen)
            {
                return true;
            }

            if (this.buildService.IsBuilding)
            {
                this.messageBoxService.ShowError(ApplicationTexts.CloseProjectWhileBuildingError);
                return false;
            }

            if (this.dirtyService.IsDirty || this.externalToolProjectsService.IsSaveAllRequired())
            {
                var answer = messageBoxService.ShowYesNoCancel(ApplicationTexts.SaveProjectQuestion, ApplicationTexts.SaveProjectTitle, CustomDialogIcons.Question);

                if (answer == CustomDialogResults.Cancel)
                {
                    return false;
                }

                if (answer == CustomDialogResults.Yes)
                {
                    // For an unnamed project the Save As tab is shown first. The second check
                    // finds out whether the user completed it; if not, the close is aborted rather
                    // than losing the project.
                    if (this.RequiresSaveAs)
                    {
                        await this.backstageService.OpenAsync(Texts.SaveAsTabHeader);
                    }

                    if (this.RequiresSaveAs)
                    {
                        return false;
                    }

                    await this.SaveProjectAsync();
                }
            }

            logger.Info("Closing project.");

            // Listeners are notified and external tools closed while the name and path are still
            // set, so they can still read them.
            this.projectAwareService.NotifyProjectClosing();

            await this.externalToolProjectsService.CloseAll();

            // Closing resets the name and path to null, whereas the parameterless CreateNewProject
            // uses empty strings. The page size returns to its defaults.
            this.projectPropertiesService.ProjectName = null;
            this.projectPropertiesService.ProjectPath = null;
            this.projectPropertiesService.PageWidth = 2121.0;
            this.projectPropertiesService.PageHeight = 1500.0;
            this.IsProjectOpen = false;
            this.OnProjectClosed();

            return true;
        }

        /// <summary>
        /// Each raiser copies the delegate to a local first, so an unsubscribe between the null
        /// check and the call cannot make it null. It then raises the event through Fire with empty
        /// arguments.
        /// </summary>
        private void OnProjectOpening()
        {
            var handler = this.ProjectOpening;

            if (handler == null)
            {
                return;
            }

            handler.Fire(this, EventArgs.Empty);
        }

        private void OnProjectOpened()
        {
            var handler = this.ProjectOpened;

            if (handler == null)
            {
                return;
            }

            handler.Fire(this, EventArgs.Empty);
        }

        private void OnProjectClosed()
        {
            var handler = this.ProjectClosed;

            if (handler == null)
            {
                return;
            }

            handler.Fire(this, EventArgs.Empty);
        }

        private void OnProjectSaved()
        {
            var handler = this.ProjectSaved;

            if (handler == null)
            {
                return;
            }

            handler.Fire(this, EventArgs.Empty);
        }

        /// <summary>
        /// Passes the full project file path to ProjectSaving handlers.
        /// </summary>
        private void OnProjectSaving(string projectFilePath)
        {
            var handler = this.ProjectSaving;

            if (handler == null)
            {
                return;
            }

            handler.Fire(this, new ProjectOperationsEventArgs(projectFilePath));
        }

        /// <summary>
        /// Does nothing if the source is missing or the destination already exists, so an existing
        /// folder is never merged into or overwritten. Otherwise it creates the destination and
        /// copies the whole tree into it.
        /// </summary>
        private void CopyDirectory(string sourcePath, string destinationPath) 
        {
            if (!Directory.Exists(sourcePath))
            {
                return;
            }

            if (Directory.Exists(destinationPath))
            {
                return;
            }

            Directory.CreateDirectory(destinationPath);

            ProjectOperationsService.CopyDirectory(new DirectoryInfo(sourcePath), new DirectoryInfo(destinationPath));
        }

        /// <summary>
        /// Recurses depth-first, creating each subdirectory under the destination before copying
        /// its contents, and then copies this level's files. CopyTo is called without overwrite, so
        /// it throws if the target file exists. The wrapper starts it only on a newly created
        /// destination.
        /// </summary>
        private static void CopyDirectory(DirectoryInfo source, DirectoryInfo destination) 
        {
            var subDirectories = source.GetDirectories();

            for (var index = 0; index < subDirectories.Length; ++index)
            {
                var directory = subDirectories[index];

                ProjectOperationsService.CopyDirectory(directory, destination.CreateSubdirectory(directory.Name));
            }

            var files = source.GetFiles();

            for (var index = 0; index < files.Length; ++index)
            {
                var file = files[index];

                file.CopyTo(Path.Combine(destination.FullName, file.Name));
            }
        }
    }
}
