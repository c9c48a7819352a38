/*
 * Declares how to copy a directory aside, empty it and restore a backup into a target, each
 * honouring excluded subdirectories; backup calls are asynchronous and return a string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Archive.Private.Services
{
    internal interface IDirectoryBackupService
    {
        Task<string> BackupAndClearDirectoryAsync(string directoryToBackup, IEnumerable<string> directoriesToExclude);
        Task<string> BackupDirectoryAsync(string directoryToBackup, IEnumerable<string> directoriesToExclude);
        void ClearDirectory(string directoryToClear, IEnumerable<string> directoriesToExclude);
        Task RestoreDirectoryAsync(string backupDirectory, string targetDirectory);
    }
}
