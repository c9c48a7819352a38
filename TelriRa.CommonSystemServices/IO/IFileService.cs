using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
namespace TelriRa.CommonSystemServices.IO
{
    /// <summary>
    /// An interface for a file service.
    /// </summary>
    public interface IFileService
    {
        /// <summary>
        /// Determines if a file exists.
        /// </summary>
        /// <param name="path">The path to check</param>
        /// <returns><c>true</c> if the file exists, otherwise <c>false</c></returns>
        bool Exists(string path);

        /// <summary>
        /// Creates a file if it doesn't already exist.
        /// </summary>
        /// <param name="path">The path of the file to create</param>
        void Create(string path);

        /// <summary>
        /// Deletes a file if it exists.
        /// </summary>
        /// <param name="path">The path of the file to delete</param>
        void DeleteIfExists(string path);

        /// <summary>
        /// Deletes a file.
        /// </summary>
        /// <param name="path">The path of the file to delete</param>
        void Delete(string path);

        /// <summary>
        /// Enumerates files in a directory.
        /// </summary>
        /// <param name="path">The path of the directory to use.</param>
        /// <param name="searchPattern">Files to search for. For instance "*.txt".</param>
        /// <returns>A list of file names.</returns>
        IEnumerable<string> EnumerateFiles(string path, string searchPattern);

        /// <summary>
        /// Writes text to a file.
        /// </summary>
        /// <param name="filePath">The path to the file.</param>
        /// <param name="text">The text to write to the file.</param>
        /// <remarks>If the file don't exist, it will be created. If it does exist, it will be overwritten.</remarks>
        Task WriteTextAsync(string filePath, string text);

        /// <summary>
        /// Writes a stream to a file.
        /// </summary>
        /// <param name="filePath">The path to the file.</param>
        /// <param name="stream">The stream, which data that will be written.</param>
        /// <remarks>If the file don't exist, it will be created. If it does exist, it will be overwritten.</remarks>
        Task WriteStreamAsync(string filePath, Stream stream);

        /// <summary>
        /// Reads text from a file.
        /// </summary>
        /// <param name="filePath">The path to the file.</param>
        /// <returns>The text from the file.</returns>
        Task<string> ReadTextAsync(string filePath);

        /// <summary>
        /// Reads all bytes from a file.
        /// </summary>
        /// <param name="filePath">The path to the file.</param>
        /// <returns>The bytes the file contains.</returns>
        Task<byte[]> ReadBytesAsync(string filePath);

        /// <summary>
        /// Reads text from file.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>Read text</returns>
        string ReadAllText(string path);

        /// <summary>
        /// Write text to file.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <param name="text">The text to write.</param>
        void WriteAllText(string path, string text);

        /// <summary>
        /// Copies a file.
        /// </summary>
        /// <param name="sourcePath">The path to the file that should be copied.</param>
        /// <param name="destinationPath">The path to the destination file.</param>
        /// <param name="overwrite">A boolean indicating whether to permit a destination file to be overwritten.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="sourcePath"/> or <paramref name="destinationPath"/> is <c>null</c>.</exception>
        /// <exception cref="FileNotFoundException">If <paramref name="sourcePath"/> is not found or is a directory.</exception>
        /// <exception cref="IOException">If <paramref name="destinationPath"/> already exists.</exception>
        /// <exception cref="ArgumentException">Thrown if paths are invalid.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown if access is denied to any of the paths.</exception>
        /// <exception cref="DirectoryNotFoundException">Thrown if the destination directory is not found.</exception>
        Task CopyAsync(string sourcePath, string destinationPath, bool overwrite = false);

        /// <summary>
        /// Copies a file.
        /// </summary>
        /// <param name="sourcePath">The path to the file that should be copied.</param>
        /// <param name="destinationPath">The path to the destination file.</param>
        /// <param name="overwrite">A boolean indicating whether to permit a destination file to be overwritten.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="sourcePath"/> or <paramref name="destinationPath"/> is <c>null</c>.</exception>
        /// <exception cref="FileNotFoundException">If <paramref name="sourcePath"/> is not found or is a directory.</exception>
        /// <exception cref="IOException">If <paramref name="destinationPath"/> already exists.</exception>
        /// <exception cref="ArgumentException">Thrown if paths are invalid.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown if access is denied to any of the paths.</exception>
        /// <exception cref="DirectoryNotFoundException">Thrown if the destination directory is not found.</exception>
        void Copy(string sourcePath, string destinationPath, bool overwrite = false);

        /// <summary>
        /// Copies all files within a directory.
        /// </summary>
        /// <param name="sourceDirectory">The source directory to copy the files from.</param>
        /// <param name="destinationDirectory">The directory to copy the source files to.</param>
        /// <param name="overwrite">A boolean indicating whether to permit a destination files to be overwritten.</param>
        Task CopyAllFilesAsync(string sourceDirectory, string destinationDirectory, bool overwrite = false);

        /// <summary>
        /// Returns a stream from a location specified by a file path.
        /// </summary>
        /// <param name="filePath">File path to the file to be opened.</param>
        /// <param name="fileMode">A FileMode value that specifies whether a file is created if one does not exist, and determines whether the contents of existing files are retained or overwritten.</param>
        /// <returns>Stream, which may have been closed if file could not be read</returns>
        /// <exception cref="UnauthorizedAccessException">You don't have access to read the file</exception>
        /// <exception cref="FileNotFoundException">File does not exist, or could not be found</exception>
        /// <exception cref="IOException">If some I/O error occurs, for instance file path contains illegal characters</exception>
        /// <exception cref="ArgumentException">An argument is invalid</exception>
        /// <exception cref="ArgumentNullException">An argument is null</exception>
        /// <exception cref="NotSupportedException">A not supported operation has been attempted</exception>
        /// <exception cref="SecurityException">.Net Framework security error</exception>
        Stream GetFileStream(string filePath, FileMode fileMode);

        /// <summary>
        /// Returns XML document
        /// </summary>
        /// <param name="filePath">File path to file containing xml</param>
        /// <returns>XDocument, reference to loaded XML file. Null if file could not be loaded</returns>
        XDocument GetXDocument(string filePath);

        /// <summary>
        /// Returns the last time the specified file or directory was last written too.
        /// </summary>
        /// <param name="filePath">File path to file</param>
        /// <returns>A DateTime structure set to the date and time that the specified file or directory was last written to. This value is expressed in local time.</returns>
        /// <exception cref="Exception">Is thrown if method fails</exception>
        DateTime GetLastWriteTime(string filePath);

        /// <summary>
        /// Returns the version of a file
        /// </summary>
        /// <param name="filePath">Full path to file</param>
        /// <exception cref="ArgumentException">The fileName parameter is null or empty.</exception>
        /// <exception cref="FileNotFoundException">The file at that path could not be found.</exception>
        /// <returns>The version of the file</returns>
        string GetVersion(string filePath);

        /// <summary>
        /// Returns the sub path string which appears after the root path
        /// </summary>
        /// <param name="source">Root path (e.g. path to the source folder)</param>
        /// <param name="path">Full path (e.g. path to a file/folder located under the "source" folder)</param>
        /// <returns>The relative path to the form root path point</returns>
        string GetRelativePath(string source, string path);
    }
}
