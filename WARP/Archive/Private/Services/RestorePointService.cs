/*
 * Keeps restore points for the open project: each is an archive of the project directory, stored
 * in a subfolder of the project and named from a reason, a timestamp and a GUID. Creating one
 * archives the project and adds an entry to an observable collection, and opening a project
 * rebuilds that collection by scanning the subfolder and parsing the file names. Restoring closes
 * the project, backs up and clears its directory, extracts the archive, renames the project file
 * to the current name and reopens it, and falls back to the backup if any step fails. A comment
 * edited on an entry is saved to a ".tmp" file beside its archive, read back on scan and deleted
 * with the archive.
 */
using System;
using TelriRa.AutomationPortal.Api.Archive;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.AutomationPortal.Project;
using TelriRa.Brand;
using TelriRa.AutomationPortal.Builder.Private;
using TelriRa.Common.Messages;
using TelriRa.Common.Project;
using TelriRa.CommonSystemServices.IO;
using TelriRa.Localization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Archive.Private.Services
{
    /// <summary>
    /// Exported through MEF as the restore point service, and also registered as project aware, so
    /// open and close notifications keep the collection in step with the open project.
    /// </summary>
    [Export(typeof(IRestorePointService))]
    internal class RestorePointService : IRestorePointService, IProjectAware
    {
        /// <summary>
        /// Subfolder of the project path that holds every archive and its ".tmp" comment file.
        /// </summary>
        public const string DirectoryName = "RestorePoints";

        private const string InfoSectionName = "restoreinfo";

        /// <summary>
        /// The timestamp becomes the second dot-separated part of an archive name, and
        /// OnProjectAsync parses it back with this same format. The format contains no dots, so the
        /// split stays aligned.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-dd-HH-mm-ss";

        private readonly IProjectArchiveService archiveService;

        private readonly IProjectPropertiesService projectPropertiesService;

        private readonly IProjectOperationsService projectOperationsService;

        private readonly IBuildService buildService;

        private readonly IRepository<IPortalObject> portalObjectRepository;

        private readonly IMessageService messageService;

        private readonly IExtraTypesImportingSerializationService serializationService;

        private readonly ILoggerFacade logger;

        private readonly IDirectoryService directoryService;

        private readonly IFileService fileService;

        private readonly IDirectoryBackupService backupService;

        /// <summary>
        /// Every entry in this collection has OnRestorePointPropertyChanged attached, and each path
        /// that removes an entry detaches it first.
        /// </summary>
        private readonly ObservableCollection<RestorePoint> restorePoints;

        [ImportingConstructor]
        public RestorePointService(IProjectArchiveService archiveService,
            IProjectPropertiesService projectPropertiesService, IProjectOperationsService projectOperationsService,
            IProjectAwareService projectAwareService, IBuildService buildService,
            IRepository<IPortalObject> portalObjectRepository, IMessageService messageService,
            IExtraTypesImportingSerializationService serializationService, ILoggerFacade logger,
            IDirectoryService directoryService, IFileService fileService, IDirectoryBackupService backupService)
            : base()
        {
            this.archiveService = archiveService;
            this.buildService = buildService;
            this.serializationService = serializationService;
            this.messageService = messageService;
            // Registration is what makes ProjectOpened and ProjectClosing run for this instance.
            projectAwareService.Register(this);
            this.portalObjectRepository = portalObjectRepository;
            this.projectPropertiesService = projectPropertiesService;
            this.restorePoints = new ObservableCollection<RestorePoint>();
            this.backupService = backupService;
            this.logger = logger;
            this.directoryService = directoryService;
            this.projectOperationsService = projectOperationsService;
            this.fileService = fileService;
        }

        public ObservableCollection<RestorePoint> RestorePoints => this.restorePoints;

        public async Task CreateRestorePointAsync(string reason)
        {
            string restorePointsPath = Path.Combine(this.projectPropertiesService.ProjectPath, DirectoryName);

            if (!Directory.Exists(restorePointsPath))
            {
                Directory.CreateDirectory(restorePointsPath);
            }

            DateTime now = DateTime.Now;

            // With reason "Manual", the name is "Manual.<timestamp>.<guid>" plus the archive
            // extension. The GUID keeps two points made in the same second apart. A reason that
            // contains a dot moves the timestamp out of the second part, so the file is skipped
            // when the folder is scanned again.
            string path = Path.Combine(restorePointsPath,
                string.Format("{0}.{1}.{2}" + Brand.ApplicationBrandTexts.ProjectArchiveFileExtension, reason, now.ToString(DateTimeFormat), Guid.NewGuid()));

            // On failure the handler reports the error, removes any partly written archive and
            // rethrows, so no entry is added for a failed archive.
            await this.archiveService.CreateArchiveAsync(path, false, false).Catch().Exception<Exception>(new Func<Exception, Task>(exception =>
            {
                this.messageService.AddMessage(MessagePaneCategoryTexts.Restore, string.Concat("Failed to create restore point because: ", exception.Message)
                    , LogLevel.Error);

                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                throw exception;
            }), null);

            // The size is read from the finished file on disk. Time is the same value that was
            // written into the name.
            var restorePoint = new RestorePoint
            {
                Reason = reason,
                ArchivePath = path,
                ArchiveSize = new FileInfo(path).Length,
                Time = now
            };

            // Subscribing here means a later Comment edit is written to the ".tmp" file.
            restorePoint.PropertyChanged += this.OnRestorePointPropertyChanged;
            this.RestorePoints.Add(restorePoint);
        }

        /// <summary>
        /// Only RestorePointException is posted to the message pane before it is rethrown; any
        /// other exception passes through without a message.
        /// </summary>
        public async Task RestoreAsync(RestorePoint restorePoint)
        {
            try
            {
                string projectPath = this.projectPropertiesService.ProjectPath;

                string projectName = this.projectPropertiesService.ProjectName;

                // The project must be closed before its directory is cleared and overwritten.
                await this.CloseProjectAsync(projectName);
                await this.RestoreAsync(restorePoint, projectPath, projectName);
            }
            catch (RestorePointException exception)
            {
                this.messageService.AddMessage(exception.Message, LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// The archive is deleted first, so if that delete throws, the entry stays in the
        /// collection with its handler still attached.
        /// </summary>
        public void Delete(RestorePoint restorePoint)
        {
            File.Delete(restorePoint.ArchivePath);

            restorePoint.PropertyChanged -= this.OnRestorePointPropertyChanged;
            this.RestorePoints.Remove(restorePoint);

            string archiveFileBakPath = restorePoint.ArchivePath + ".tmp";

            if (File.Exists(archiveFileBakPath))
            {
                File.Delete(archiveFileBakPath);
            }
        }

        public void DeleteAllRestorePoints()
        {
            // A snapshot is taken because Delete removes items from the collection being
            // enumerated.
            foreach (var restorePoint in this.RestorePoints.ToList())
            {
                this.Delete(restorePoint);
            }
        }

        /// <summary>
        /// Open buildable objects are closed through the build service, then the project is saved
        /// and closed. A false result from the close call becomes a RestorePointException naming
        /// the project.
        /// </summary>
        private async Task CloseProjectAsync(string projectName)
        {
            var openFiles = portalObjectRepository.GetOfType<IBuildable>().ToArray();

            if (openFiles.Any())
            {
                await this.buildService.CloseOpenProject(openFiles);
            }

            await this.projectOperationsService.SaveProjectAsync(null);

            if (!await this.projectOperationsService.CloseProjectAsync())
            {
                throw new RestorePointException(string.Format(ApplicationTexts.RestoreToRestorePointError_CloseProjectFailed,
                    projectName));
            }
        }

        /// <summary>
        /// Backup, extraction, rename and reopen run in that order. The backup is deleted only once
        /// the reopen has succeeded.
        /// </summary>
        private async Task RestoreAsync(RestorePoint restorePoint, string projectPath, string projectName)
        {
            string outputPath = await this.BackupAndClearDirectoryAsync(projectPath);

            try
            {
                // Extraction runs on the thread pool, off the caller's context.
                await System.Threading.Tasks.Task.Run(() => this.archiveService.ExtractArchive(restorePoint.ArchivePath, projectPath));
                // The project file inside the archive may carry a different name from the current
                // project, so it is renamed before opening.
                this.UpdateProjectFileName(projectPath, projectName);
                await this.projectOperationsService.OpenProjectAsync(this.GetProjectFilePath(projectPath));
                this.directoryService.Delete(outputPath);
            }
            catch (Exception exception)
            {
                // Rollback puts the backup back and reopens the project. If the rollback itself
                // fails, that failure is only logged, so the caller still receives the original
                // error wrapped in a RestorePointException.
                try
                {
                    await this.backupService.RestoreDirectoryAsync(outputPath, projectPath);
                    await this.projectOperationsService.OpenProjectAsync(this.GetProjectFilePath(projectPath));
                    this.directoryService.Delete(outputPath);
                }
                catch (Exception restoreException)
                {
                    this.logger.Error("Restore failed to restore directory: " + projectPath, restoreException, "RestorePointService", nameof(RestorePoint));
                }

                throw new RestorePointException(string.Format(ApplicationTexts.RestoreToRestorePointError_RestoreFailed, exception.Message), exception);
            }
        }

        /// <summary>
        /// If the backup fails, the project that CloseProjectAsync closed is reopened before the
        /// error is wrapped, so the failure does not leave the project closed.
        /// </summary>
        private async Task<string> BackupAndClearDirectoryAsync(string source)
        {
            try
            {
                return await this.backupService.BackupAndClearDirectoryAsync(source, new List<string>() { BuildService.CacheDirectory });
            }
            catch (Exception exception)
            {
                await this.projectOperationsService.OpenProjectAsync(this.GetProjectFilePath(source));
                throw new RestorePointException(string.Format(ApplicationTexts.RestoreToRestorePointError_BackupAndClearFailed,
                    source, exception.Message), exception);
            }
        }

        /// <summary>
        /// Uses the first project file at the top level of the directory and throws if there is
        /// none. If its name already matches the project name (current culture, ignoring case),
        /// nothing is done. Otherwise the file is copied without overwriting and then the original
        /// is deleted, so the copy fails if the target already exists.
        /// </summary>
        private void UpdateProjectFileName(string projectPath, string newProjectName)
        {
            string defaultProjectPath = GetProjectFilePath(projectPath);

            if (string.IsNullOrEmpty(defaultProjectPath))
            {
                throw new RestorePointException(ApplicationTexts.RestoreToRestorePointError_MissingProjectFile);
            }

            string newProjectPath = Path.Combine(projectPath, newProjectName + ApplicationBrandTexts.ProjectFileExtension);

            if (newProjectPath.Equals(defaultProjectPath, System.StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }

            this.fileService.Copy(defaultProjectPath, newProjectPath, false);
            this.fileService.Delete(defaultProjectPath);
        }

        private string GetProjectFilePath(string directoryPath)
        {
            // Returns null when no project file exists. When there are several, the one returned
            // depends on enumeration order.
            return this.directoryService.EnumerateFiles(directoryPath, "*" + Brand.ApplicationBrandTexts.ProjectFileExtension, SearchOption.TopDirectoryOnly).FirstOrDefault();
        }

        /// <summary>
        /// Runs as async void from ProjectOpened, so the notification returns before the scan
        /// finishes, and entries appear as each comment file is read.
        /// </summary>
        private async void OnProjectAsync()
        {
            string restorePointsDirectoryPath = Path.Combine(this.projectPropertiesService.ProjectPath, DirectoryName);
            if (!Directory.Exists(restorePointsDirectoryPath))
            {
                return;
            }

            // Files are ordered by creation time, so the collection lists the oldest restore point
            // first.
            var files = Directory.EnumerateFiles(restorePointsDirectoryPath).OrderBy(path => new FileInfo(path).CreationTime);

            foreach (string path in files)
            {
                // ".tmp" files hold comments, not archives.
                if (path.EndsWith(".tmp")) { continue; }

                // Splitting "Manual.<timestamp>.<guid>.<ext>" on dots gives the reason at index 0
                // and the timestamp at index 1.
                string[] extensionFragmentsInPath = Path.GetFileName(path).Split('.');

                DateTime projectArchiveCreationDate;

                // Files whose second part is not a timestamp in DateTimeFormat are skipped without
                // an error.
                if (!DateTime.TryParseExact(extensionFragmentsInPath[1], DateTimeFormat, null, System.Globalization.DateTimeStyles.None, out projectArchiveCreationDate))
                {
                    continue;
                }

                // When no comment file exists, an empty info object is returned, so Comment keeps
                // its default.
                var restorePointInfo = await this.DeserializeAsync(path);
                var restorePoint = new RestorePoint
                {
                    Reason = extensionFragmentsInPath[0],
                    ArchivePath = path,
                    ArchiveSize = new FileInfo(path).Length,
                    Time = projectArchiveCreationDate,
                    Comment = restorePointInfo.Comment
                };

                restorePoint.PropertyChanged += this.OnRestorePointPropertyChanged;
                this.RestorePoints.Add(restorePoint);
            }
        }

        /// <summary>
        /// The comment file is the archive path with ".tmp" appended, the same name that Delete and
        /// OnRestorePointPropertyChanged use.
        /// </summary>
        private async Task<RestorePointInfo> DeserializeAsync(string archivePath)
        {
            string infoPath = archivePath + ".tmp";

            if (!File.Exists(infoPath))
            {
                return new RestorePointInfo();
            }

            return await this.serializationService.DeserializeAsync<RestorePointInfo>(infoPath);
        }

        /// <summary>
        /// Only Comment changes are written. Each write recreates the ".tmp" file with the whole
        /// info object.
        /// </summary>
        private void OnRestorePointPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var restorePoint = sender as RestorePoint;

            if (restorePoint == null)
            {
                return;
            }

            if (e.PropertyName != nameof(RestorePoint.Comment))
            {
                return;
            }

            var restorePointInfo = new RestorePointInfo
            {
                Comment = restorePoint.Comment
            };

            try
            {
                using (FileStream fileStream = File.Create(restorePoint.ArchivePath + ".tmp"))
                {
                    this.serializationService.Serialize<RestorePointInfo>(fileStream, restorePointInfo);
                }
            }
            catch (Exception exception)
            {
                this.messageService.AddMessage(MessagePaneCategoryTexts.Restore, string.Format(ApplicationTexts.FailedToUpdateRestorePointFormat, exception.Message), LogLevel.Error);
            }
        }

        void IProjectAware.ProjectOpened()
        {
            this.OnProjectAsync();
        }

        /// <summary>
        /// Handlers are detached and the collection is cleared, so the scan for the next opened
        /// project starts from empty.
        /// </summary>
        void IProjectAware.ProjectClosing()
        {
            foreach (var restorePoint in this.RestorePoints)
            {
                restorePoint.PropertyChanged -= this.OnRestorePointPropertyChanged;
            }

            this.RestorePoints.Clear();
        }

        void IProjectAware.ProjectClosed()
        {
        }
    }
}
