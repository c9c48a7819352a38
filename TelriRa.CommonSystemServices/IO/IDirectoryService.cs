using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
namespace TelriRa.CommonSystemServices.IO
{
    /// <summary>
    /// An interface for a directory service.
    /// </summary>
    public interface IDirectoryService
    {
        /// <summary>
        /// Determines if a directory exists.
        /// </summary>
        /// <param name="path">The path to check</param>
        /// <returns><c>true</c> if the directory exists, otherwise <c>false</c></returns>
        bool Exists(string path);

        /// <summary>
        /// Creates a directory if it doesn't already exist.
        /// </summary>
        /// <param name="path">The path of the directory to create</param>
        void Create(string path);

        /// <summary>
        /// Deletes a directory if it exists.
        /// </summary>
        /// <param name="path">The path of the directory to delete</param>
        void Delete(string path);

        /// <summary>
        /// Copies a directory to a given directory.
        /// </summary>
        /// <param name="sourceDirectory">The path to the directory to copy</param>
        /// <param name="destinationDirectory">The path to the directory to copy to.</param>
        /// <remarks>The destination directory do not need to exist before the call, it is created if it doesn't already exist.</remarks>
        void Copy(string sourceDirectory, string destinationDirectory);

        /// <summary>
        /// Copies a directory to a given directory.
        /// </summary>
        /// <param name="sourceDirectory">The path to the directory to copy</param>
        /// <param name="destinationDirectory">The path to the directory to copy to.</param>
        /// <remarks>The destination directory do not need to exist before the call, it is created if it doesn't already exist.</remarks>
        Task CopyAsync(string sourceDirectory, string destinationDirectory);

        /// <summary>
        /// Enumerates the directories in a directory.
        /// </summary>
        /// <param name="path">The destination directory.</param>
        /// <returns>A list of directory paths.</returns>
        IEnumerable<string> EnumerateDirectories(string path);

        /// <summary>
        /// Enumerates the files in a directory.
        /// </summary>
        /// <param name="path">The destination directory.</param>
        /// <param name="searchPattern">The file search pattern.</param>
        /// <param name="searchOption">The search option to use.</param>
        /// <returns>A list with file paths.</returns>
        IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption);

        /// <summary>
        /// Returns the names of the files and folders as an array of strings in the specified directory
        /// </summary>
        /// <param name="folderPath">Full path of the folder</param>
        /// <param name="searchPattern">The search pattern (e.g. "*.*", "*.txt") to match against the names of files</param>
        /// <returns>An array of file names found (or an empty array if no file is found/matching)</returns>
        string[] GetFiles(string folderPath, string searchPattern);

        /// <summary>
        /// Get a full path to a temporary directory (in the specified directory).
        /// </summary>
        /// <param name="directoryPath">Directory to store the created temporary directory</param>
        /// <returns>Full path to a temporary directory</returns>
        string GetTemporaryDirectory(string directoryPath);
    }
}
