/*
 * Backs up a directory's top-level contents into a temporary directory, clears the original and
 * can copy the backup back. The backup step copies every subdirectory whose name is not in the
 * exclusion list, plus every top-level file, into a temporary path obtained from the directory
 * service. Clearing deletes those same non-excluded subdirectories and every top-level file. The
 * combined method runs backup, then clear; if clearing throws, it restores from the backup,
 * deletes the backup and rethrows. Exclusions match directory names only, ignoring case, so files
 * are never excluded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.CommonSystemServices.IO;

namespace TelriRa.AutomationPortal.Archive.Private.Services {
    [Export(typeof(IDirectoryBackupService))]
    internal class DirectoryBackupService : IDirectoryBackupService {
        private readonly IDirectoryService _directoryService;
        private readonly IFileService _fileService;
        private readonly ILoggerFacade _loggerFacade;

        [ImportingConstructor]
        public DirectoryBackupService(IDirectoryService directoryService, IFileService fileService, ILoggerFacade loggerFacade) {
            _directoryService = directoryService;
            _fileService = fileService;
            _loggerFacade = loggerFacade;
        }

        async Task<string> IDirectoryBackupService.BackupAndClearDirectoryAsync(string directoryToBackup, IEnumerable<string> directoriesToExclude) {
            // Materialized once so backup and clear see the same exclusion set and the caller's
            // sequence is enumerated only once.
            var directoriesToExcludeList = directoriesToExclude.ToList();
            // Explicit interface members are reachable only through an interface-typed reference.
            IDirectoryBackupService directoryBackupService = this;
            // A failing backup throws here, before anything is cleared, so the original directory
            // is untouched.
            var backupDirectory = await directoryBackupService.BackupDirectoryAsync(directoryToBackup, directoriesToExcludeList);

            try {
                directoryBackupService.ClearDirectory(directoryToBackup, directoriesToExcludeList);

                return backupDirectory;
            }
            catch (Exception ex) {
                _loggerFacade.Error($"Failed to clear the directory '{directoryToBackup}'.", ex);

                // If restoring fails, the failure is only logged and the backup directory is left
                // in place, so its copy is not lost.
                try {
                    await directoryBackupService.RestoreDirectoryAsync(backupDirectory, directoryToBackup);
                    _directoryService.Delete(backupDirectory);
                }
                catch (Exception ex2) {
                    _loggerFacade.Error($"Failed to restore the directory '{directoryToBackup}'.", ex2);
                }

                // Rethrows the original clear failure with its stack trace, whether or not the
                // restore succeeded.
                throw;
            }
        }

        async Task<string> IDirectoryBackupService.BackupDirectoryAsync(string directoryToBackup, IEnumerable<string> directoriesToExclude) {
            if (string.IsNullOrEmpty(directoryToBackup)) throw new ArgumentException("Parameter must not be null or empty.");
            // Stays empty until a temporary path is obtained, which tells the catch block whether
            // there is anything to delete.
            string temporaryBackupDirectoryPath = string.Empty;

            try {
                temporaryBackupDirectoryPath = _directoryService.GetTemporaryDirectory(directoryToBackup);
                _loggerFacade.Debug($"Backing up to temporary directory {temporaryBackupDirectoryPath}");
                var directoriesToExcludeList = directoriesToExclude.ToList();
                
                foreach(var directory in _directoryService.EnumerateDirectories(directoryToBackup)) {
                    var currentDirectoryName = new DirectoryInfo(directory).Name;
                    // A subdirectory named "logs" is skipped when the list holds "Logs", because
                    // the comparison ignores case.
                    if (directoriesToExcludeList.Contains(currentDirectoryName, StringComparer.OrdinalIgnoreCase)) continue;
                    var destination = Path.Combine(temporaryBackupDirectoryPath, currentDirectoryName);
                    await _directoryService.CopyAsync(directory, destination);
                }

                // Only top-level files are copied here because subdirectories were copied whole in
                // the loop above.
                foreach(var file in _directoryService.EnumerateFiles(directoryToBackup, "*.*", SearchOption.TopDirectoryOnly)) {
                    var currentFileName = Path.GetFileName(file);
                    // A file whose name cannot be extracted is logged and skipped instead of
                    // aborting the whole backup.
                    if (string.IsNullOrEmpty(currentFileName)) {
                        _loggerFacade.Error($"Failed to backup file due to missing file name.");
                        continue;
                    }

                    var destination = Path.Combine(temporaryBackupDirectoryPath, currentFileName);

                    await _fileService.CopyAsync(file, destination, false);
                }

                return temporaryBackupDirectoryPath;
            } catch (Exception ex) {
                _loggerFacade.Error($"Failed to backup directory {directoryToBackup}", ex);
                // Removes a partially written backup so a failed backup leaves no temporary
                // directory behind.
                if (!string.IsNullOrEmpty(temporaryBackupDirectoryPath) && _directoryService.Exists(temporaryBackupDirectoryPath)) {
                    _directoryService.Delete(temporaryBackupDirectoryPath);
                }
                throw;
            }
        }

        void IDirectoryBackupService.ClearDirectory(string directoryToClear, IEnumerable<string> directoriesToExclude) {
            var directoriesToExcludeList = directoriesToExclude.ToList();
            foreach(var directory in _directoryService.EnumerateDirectories(directoryToClear)) {
                var currentDirectoryName = new DirectoryInfo(directory).Name;
                if (directoriesToExcludeList.Contains(currentDirectoryName, StringComparer.OrdinalIgnoreCase)) continue;

                _directoryService.Delete(directory);
            }

            // Files are deleted regardless of the exclusion list, matching the backup, which
            // copies every top-level file.
            foreach(var file in _directoryService.EnumerateFiles(directoryToClear, "*.*", SearchOption.TopDirectoryOnly)) {
                _fileService.Delete(file);
            }
        }

        async Task IDirectoryBackupService.RestoreDirectoryAsync(string backupDirectory, string targetDirectory) {
            await _fileService.CopyAllFilesAsync(backupDirectory, targetDirectory, true);
        }
    }
}
