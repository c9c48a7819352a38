/*
 * Packs a project folder and its device resources into a zip archive, and unpacks such archives
 * into a chosen folder and the shared device resource location. Creating an archive saves the
 * project first. A worker thread then writes project files under the portal objects prefix and,
 * optionally, device files, their included files and their referenced directories under the
 * resources prefix. Opening asks for an empty folder and extracts project entries there and
 * resource entries into the resource path. It reloads devices if any resource file was new, then
 * opens the first project file found at the destination's top level.
 */
namespace TelriRa.AutomationPortal.Archive.Private.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Threading.Tasks;
    using AutomationPortal.Api.Data;
    using AutomationPortal.Api.Devices;
    using AutomationPortal.Api.Progress;
    using AutomationPortal.Api.Project;
    using AutomationPortal.Api.Repository;
    using AutomationPortal.Api.WindowHandling;
    using TelriRa.Common.Messages;
    using Brand;
    using Cinch;
    using Localization;

    [Export(typeof(IProjectArchiveService))]
    internal class ProjectArchiveService : IProjectArchiveService
    {
        private readonly IProjectPropertiesService _projectPropertiesService;
        private readonly IRepository<IPortalObject> _portalObjectRepository;
        private readonly IDeviceResourceService _deviceResourceService;
        private readonly IMessageService _messageService;
        private readonly IProjectOperationsService _projectOperationsService;
        private readonly IDeviceService _deviceService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IFolderBrowserService _folderBrowserService;
        private readonly IProgressService _progressService;

        [ImportingConstructor]
        public ProjectArchiveService(
            IProjectPropertiesService projectPropertiesService,
            IRepository<IPortalObject> portalObjectRepository,
            IDeviceResourceService deviceResourceService,
            IMessageService messageService,
            IProjectOperationsService projectOperationsService,
            IDeviceService deviceService, 
            IMessageBoxService messageBoxService,
            IFolderBrowserService folderBrowserService, 
            IProgressService progressService)
        {
            _projectPropertiesService = projectPropertiesService;
            _portalObjectRepository = portalObjectRepository;
            _deviceResourceService = deviceResourceService;
            _messageService = messageService;
            _projectOperationsService = projectOperationsService;
            _deviceService = deviceService;
            _messageBoxService = messageBoxService;
            _folderBrowserService = folderBrowserService;
            _progressService = progressService;
        }

        /// <summary>
        /// The dialog starts in the archive's own folder, so by default the project is unpacked
        /// next to the archive.
        /// </summary>
        public void OpenArchive(string archivePath)
        {
            _folderBrowserService.ShowNewFolderButton = true;
            _folderBrowserService.Description = ApplicationTexts.SelectWhereToExtractDescription;
            _folderBrowserService.SelectedPath = Path.GetDirectoryName(archivePath);

            if (_folderBrowserService.ShowDialog(System.Windows.Application.Current.MainWindow) != true)
            {
                return;
            }

            // The user is asked again until the chosen folder is empty or the dialog is cancelled;
            // cancelling at either prompt returns without extracting anything.
            while (Directory.EnumerateFileSystemEntries(_folderBrowserService.SelectedPath).Any())
            {
                _messageBoxService.ShowInformation(ApplicationTexts.TheSelectedDirectoryIsNotEmpty, ApplicationTexts.ProjectArchive);

                if (_folderBrowserService.ShowDialog(System.Windows.Application.Current.MainWindow) != true)
                {
                    return;
                }
            }

            // OpenArchiveAsync starts running here, and its task is handed to the progress service
            // together with the title, progress and error texts.
            _progressService.ShowProgress(new ProgressInformation(ApplicationTexts.ProjectArchive, ApplicationTexts.ExtractingProjectArchive, ApplicationTexts.ProjectArchiveError, OpenArchiveAsync(archivePath, _folderBrowserService.SelectedPath), true));
        }

        /// <summary>
        /// The zip is written only after the save completes, so it reflects the saved state on
        /// disk; the writing runs through Task.Run to keep the caller unblocked. Only IOException
        /// is caught and logged; any other exception reaches the caller.
        /// </summary>
        public async Task CreateArchiveAsync(string path, bool includeDevices = true, bool includeRestorePoints = false)
        {
            try
            {
                await _projectOperationsService.SaveProjectAsync().Then(() =>
                {
                    void CreateArchiveAction() => CreateArchive(path, includeDevices, includeRestorePoints);

                    return Task.Run(CreateArchiveAction);
                });
            }
            catch (IOException exception)
            {
                // Logs the failure and returns early, so the success message below is added only
                // when no IOException occurred.
                _messageService.AddMessage(
                    ApplicationTexts.ProjectArchive,
                    string.Format(ApplicationTexts.FailedToCreateRestorePointFormat, exception.Message),
                    LogLevel.Error);
                return;
            }

            _messageService.AddMessage(ApplicationTexts.ProjectArchive, "The project archive was created.", LogLevel.Info);
        }

        /// <summary>
        /// Matches on the entry's file name, not its full path; Single throws when no entry or more
        /// than one entry matches, and an existing target file is overwritten.
        /// </summary>
        public void ExtractPortalObjectsFile(string archivePath, string portalObjectsFile)
        {
            using (var archive = ZipFile.Open(archivePath, ZipArchiveMode.Read))
            {
                archive.Entries
                    .Single(entry => entry.Name.EndsWith(ProjectPackageContract.PortalObjectsFilename))
                    .ExtractToFile(portalObjectsFile, true);
            }
        }

        /// <summary>
        /// Same single-match rule as above, keyed on the settings file extension; the target is
        /// overwritten if present.
        /// </summary>
        public void ExtractProjectSettingsFile(string archivePath, string projectFile)
        {
            using (var archive = ZipFile.Open(archivePath, ZipArchiveMode.Read))
            {
                archive.Entries
                    .Single(entry => entry.Name.EndsWith(ProjectPackageContract.ProjectSettingsFilenameExtension))
                    .ExtractToFile(projectFile, true);
            }
        }

        /// <summary>
        /// Extraction runs on a thread-pool thread. Afterwards only the destination's top level is
        /// searched, because project entries lose their prefix when extracted. If no project file
        /// is there, nothing is opened and no message is added.
        /// </summary>
        public async Task OpenArchiveAsync(string path, string destination)
        {
            void ExtractArchiveAction() => ExtractArchive(path, destination);

            await Task.Run(ExtractArchiveAction);

            var projectFilePath = Directory.EnumerateFiles(
                    destination,
                    "*" + ApplicationBrandTexts.ProjectFileExtension,
                    SearchOption.TopDirectoryOnly)
                .FirstOrDefault();

            if (projectFilePath != null)
            {
                await _projectOperationsService.OpenProjectAsync(projectFilePath);
            }
        }

        /// <summary>
        /// Works in two passes: project entries go to the destination and resource entries go to
        /// the device resource path. Files that already exist are kept, not overwritten. Any
        /// exception is logged and rethrown, which faults the task from OpenArchiveAsync.
        /// </summary>
        public void ExtractArchive(string path, string destination)
        {
            string fullDestFile;
            string relativePath;

            try
            {
                using (var archive = ZipFile.OpenRead(path))
                {
                    // Extract the project entries first
                    foreach (var entry in archive.Entries.Where(entry => entry.FullName.StartsWith(ProjectPackageContract.PortalObjectsDirectory)))
                    {
                        // An entry named prefix + "/sub/a.txt" becomes "sub/a.txt" and lands at
                        // destination\sub\a.txt. The separator is trimmed because Path.Combine
                        // would otherwise treat the rest as rooted and drop the destination.
                        relativePath = entry.FullName.Substring(ProjectPackageContract.PortalObjectsDirectory.Length).TrimStart('/', '\\');
                        fullDestFile = Path.Combine(destination, relativePath);

                        // Entries whose names resolve outside the destination, for example through
                        // ".." segments, are skipped.
                        if (!IsInsideFolder(destination, fullDestFile))
                        {
                            continue;
                        }

                        // CreateDirectory also creates every missing parent folder of the target
                        // file.
                        if (!Directory.Exists(Path.GetDirectoryName(fullDestFile)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(fullDestFile));
                        }

                        if (!File.Exists(fullDestFile))
                        {
                            entry.ExtractToFile(fullDestFile);
                        }
                    }

                    // Becomes true only if at least one resource file was actually written, not
                    // merely found in the archive.
                    var needProjectReload = false;

                    foreach (var entry in archive.Entries.Where(entry => entry.FullName.StartsWith(ProjectPackageContract.ResourcesFolderName)))
                    {
                        relativePath = entry.FullName.Substring(ProjectPackageContract.ResourcesFolderName.Length).TrimStart('/', '\\');
                        // Resource entries go to the shared device resource path, not to the
                        // chosen destination, so one extraction can add files outside the project
                        // folder.
                        fullDestFile = Path.Combine(_deviceResourceService.ResourcePath, relativePath);

                        if (!IsInsideFolder(_deviceResourceService.ResourcePath, fullDestFile))
                        {
                            continue;
                        }

                        if (!Directory.Exists(Path.GetDirectoryName(fullDestFile)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(fullDestFile));
                        }

                        if (!File.Exists(fullDestFile))
                        {
                            entry.ExtractToFile(fullDestFile);
                            needProjectReload = true;
                        }
                    }

                    if (needProjectReload)
                    {
                        // Devices are reloaded once after the loop rather than once per file.
                        _deviceService.ReloadDevices();
                    }
                }
            }
            catch (Exception exception)
            {
                _messageService.AddMessage(ApplicationTexts.ProjectArchive, exception.Message, LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Both paths are normalised with GetFullPath, which resolves ".." and makes relative paths
        /// absolute against the current directory. An empty folder counts as the current directory.
        /// The trailing separator keeps "C:\res" from matching "C:\resources\x", and the comparison
        /// ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string filePath)
        {
            var fullFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullFolder += Path.DirectorySeparatorChar;
            }

            return Path.GetFullPath(filePath).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Create mode makes a new file and fails with IOException if the target already exists;
        /// CreateArchiveAsync reports that error.
        /// </summary>
        private void CreateArchive(string path, bool includeDevices, bool includeRestorePoints)
        {
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var filePath in GetProjectFilesToInclude(_projectPropertiesService.ProjectPath, includeRestorePoints))
                {
                    // Skips the archive itself when it is being written inside the project folder;
                    // this is an exact string comparison.
                    if (filePath == path)
                    {
                        continue;
                    }

                    // Entry names keep the file's path relative to the project root, under the
                    // portal objects prefix.
                    var entryName = NativeWin32.GetRelativePath(_projectPropertiesService.ProjectPath, filePath);

                    try
                    {
                        archive.CreateEntryFromFile(filePath, Path.Combine(ProjectPackageContract.PortalObjectsDirectory, entryName));
                    }
                    catch (IOException)
                    {
                        // The fallback applies when the normal read fails, for example on a file
                        // another process holds open for writing. It reopens the file with
                        // FileShare.ReadWrite and copies the stream into a new entry.
                        using (var entry = archive.CreateEntry(Path.Combine(ProjectPackageContract.PortalObjectsDirectory, entryName)).Open())
                        {
                            using (var fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                fileStream.CopyTo(entry);
                            }
                        }
                    }
                }

                // When devices are excluded, returning inside the using block still disposes the
                // archive and finishes writing it.
                if (!includeDevices)
                {
                    return;
                }

                // Devices are collected from top-level objects and from the direct children of
                // every container; the same device can appear twice, and the Distinct calls below
                // remove duplicate paths.
                var devices = _portalObjectRepository.GetAll()
                    .Where(portalObject => portalObject.Device != null)
                    .Select(portalObject => portalObject.Device)
                    .Concat(_portalObjectRepository.GetOfType<IHasSubPortalObjects>().SelectMany(folder => folder.SubPortalObjects.Where(portalObject => portalObject.Device != null).Select(portalObject => portalObject.Device)))
                    .ToArray();

                // Each device file is stored relative to the resource path, so extraction puts it
                // back at the same place under the resource path.
                foreach (var devicePath in devices.Select(device => device.DeviceFilePath).Distinct())
                {
                    archive.CreateEntryFromFile(devicePath, Path.Combine(ProjectPackageContract.ResourcesFolderName, NativeWin32.GetRelativePath(_deviceResourceService.ResourcePath, devicePath)));
                }

                // A null IncludedFiles list is treated as empty.
                foreach (var filePath in devices.SelectMany(device => device.IncludedFiles ?? Enumerable.Empty<string>()).Distinct())
                {
                    archive.CreateEntryFromFile(filePath, Path.Combine(ProjectPackageContract.ResourcesFolderName, NativeWin32.GetRelativePath(_deviceResourceService.ResourcePath, filePath)));
                }

                // Maps each source file to its entry name; keying on the source path means a file
                // referenced by several devices is written once.
                var dirs = new Dictionary<string, string>();

                foreach (var referencedDirectories in devices.Where(device => (device.RelativeReferencedDirectories != null)).Where(device => device.RelativeReferencedDirectories.Any()))
                {
                    // Each non-empty reference is resolved against the device file's folder; a
                    // rooted reference passes through Path.Combine unchanged.
                    foreach (var dir in referencedDirectories.RelativeReferencedDirectories.Where((string x) => !string.IsNullOrEmpty(x)).Select<string, string>((string x) => Path.Combine(Path.GetDirectoryName(referencedDirectories.DeviceFilePath), x)))
                    {
                        var relativePath = dir;
                        // A rooted result is made relative to the resource path; a non-rooted one
                        // is already taken as relative to it.
                        if (Path.IsPathRooted(dir))
                        {
                            relativePath = NativeWin32.GetRelativePath(_deviceResourceService.ResourcePath, dir);
                        }

                        var path2 = Path.Combine(_deviceResourceService.ResourcePath, relativePath);

                        // A reference may name a single file or a directory. A directory's files
                        // are collected recursively, and a reference that exists as neither is
                        // skipped.
                        if (File.Exists(path2))
                        {
                            dirs[path2] = Path.Combine(ProjectPackageContract.ResourcesFolderName, relativePath);
                        }
                        else if (Directory.Exists(path2))
                        {
                            foreach (var file in Directory.EnumerateFiles(path2, "*", SearchOption.AllDirectories))
                            {
                                // For path2 = R\lib and file R\lib\a\b.dat, s is a\b.dat and the
                                // entry becomes the resources prefix plus lib\a\b.dat.
                                var s = NativeWin32.GetRelativePath(path2, file);
                                dirs[file] = Path.Combine(ProjectPackageContract.ResourcesFolderName, relativePath, s);
                            }
                        }
                    }
                }

                // The entries are written only after every reference has been collected, so
                // duplicate references cannot create duplicate entries.
                foreach (var valuePair in dirs)
                {
                    archive.CreateEntryFromFile(valuePair.Key, valuePair.Value);
                }
            }
        }

        /// <summary>
        /// Lazy depth-first walk in which subdirectory files are yielded before the current
        /// folder's own files. Files whose names start with "~$" are left out.
        /// </summary>
        private IEnumerable<string> GetProjectFilesToInclude(string path, bool includeRestorePoints)
        {
            foreach (var directory in Directory.GetDirectories(path))
            {
                if (!ShouldIncludeDirectory(directory, includeRestorePoints))
                {
                    continue;
                }

                foreach (var subDirectory in GetProjectFilesToInclude(directory, includeRestorePoints))
                {
                    yield return subDirectory;
                }
            }

            foreach (var file in Directory.EnumerateFiles(path))
            {
                if (!Path.GetFileName(file).StartsWith("~$"))
                {
                    yield return file;
                }
            }
        }
        /// <summary>
        /// The temporary folder is excluded only as a direct child of the project root and only
        /// when restore points are not requested. Restore point and resources folders at any depth
        /// are included only when their device subfolder is missing or has no top-level file
        /// matching the alert pattern. All other folders are included.
        /// </summary>
        private bool ShouldIncludeDirectory(string directory, bool includeRestorePoints)
        {
            if (!includeRestorePoints &&
                directory == Path.Combine(_projectPropertiesService.ProjectPath, ApplicationBrandTexts.TemporaryFolderName))
            {
                return false;
            }

            var folderName = Path.GetFileName(directory);
            if (folderName == ApplicationBrandTexts.RestorePointFolderName ||
                folderName == ProjectPackageContract.ResourcesFolderName)
            {
                var deviceFolder = Path.Combine(directory, ApplicationBrandTexts.DeviceFolderName);
                return !Directory.Exists(deviceFolder) || !Directory.EnumerateFiles(deviceFolder, ApplicationBrandTexts.AlertFileSearchPattern, SearchOption.TopDirectoryOnly).Any();
            }

            return true;
        }
    }
}
