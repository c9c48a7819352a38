using System.Linq;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Archive
{
    /// <summary>
    /// Provides a piece of functionality that creates project archives and opens existing project archives
    /// </summary>
    public interface IProjectArchiveService
    {
        /// <summary>
        /// Open an existing archive
        /// </summary>
        /// <param name="archivePath">Path to existing archive</param>
        void OpenArchive(string archivePath);

        /// <summary>
        /// Open an existing archive asynchronously
        /// </summary>
        /// <param name="path">Path to existing archive</param>
        /// <param name="destination">Extract archive here</param>
        Task OpenArchiveAsync(string path, string destination);

        /// <summary>
        /// Create a new archive
        /// </summary>
        /// <param name="path">Full path to create</param>
        /// <param name="includeDevices">Device files [true]</param>
        /// <param name="includeRestorePoints">Revision history</param>
        Task CreateArchiveAsync(string path, bool includeDevices = true, bool includeRestorePoints = false);

        /// <summary>
        /// Extract PortalObjects.xml from archive to a specified project file 
        /// </summary>
        /// <param name="archivePath">Archive containing PortalObjects.xml</param>
        /// <param name="projectFile">Full path to project file</param>
        void ExtractPortalObjectsFile(string archivePath, string projectFile);
        
        /// <summary>
        /// Extract ProjectSettings.xml from archive to a specified project file 
        /// </summary>
        /// <param name="archivePath">Archive containing ProjectSettings.xml</param>
        /// <param name="projectFile">Full path to project file</param>
        void ExtractProjectSettingsFile(string archivePath, string projectFile);

        /// <summary>
        /// Extract entire contents of an archive into a directory
        /// </summary>
        /// <param name="path">Full path to archive</param>
        /// <param name="destination">Destination directory</param>
        void ExtractArchive(string path, string destination);
    }
}
