namespace TelriRa.CommonSystemServices.IO
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    using TelriRa.CommonSystemServices.Assertion;

    using JetBrains.Annotations;

    using static System.Globalization.CultureInfo;

    using Path = System.IO.Path;

    /// <summary>
    /// The file service. Used to expose methods for file IO for easy mocking in unit tests.
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(IFileService))]
    public class FileService : IFileService
    {
        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <param name="path">
        /// File path to check
        /// </param>
        /// <returns>
        /// true if the file exists, and false if it doesn't
        /// </returns>
        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Creates or overwrites a file at the specified path.
        /// </summary>
        /// <param name="path">
        /// The path where the file should be located
        /// </param>
        public void Create(string path)
        {
            // File.Create returns an open stream. Disposing it at once releases the handle so
            // later opens are not blocked. An existing file is truncated to zero length.
            File.Create(path).Dispose();
        }

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="path">
        /// File path
        /// </param>
        public void DeleteIfExists(string path)
        {
            if (this.Exists(path))
            {
                this.Delete(path);
            }
        }

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="path">
        /// The path to the file to be deleted
        /// </param>
        public void Delete(string path)
        {
            File.Delete(path);
        }

        /// <summary>
        /// Enumerate files for the direction given. This method enumerates file recursively.
        /// </summary>
        /// <param name="path">The path to the directory containing the files.</param>
        /// <param name="searchPattern">A file search pattern</param>
        /// <returns>The full file names for the selected files.</returns>
        public IEnumerable<string> EnumerateFiles(string path, string searchPattern)
        {
            // A missing directory gives an empty sequence instead of DirectoryNotFoundException.
            // The search is recursive and lazy, so errors in subfolders surface while iterating.
            if (!Directory.Exists(path))
            {
                return Enumerable.Empty<string>();
            }

            return Directory.EnumerateFiles(path, searchPattern, SearchOption.AllDirectories);
        }

        /// <summary>
        /// Writes the given text to the given file path.
        /// </summary>
        /// <param name="filePath">
        /// The path towards the file to write
        /// </param>
        /// <param name="text">
        /// The text to write to the file
        /// </param>
        public Task WriteTextAsync(string filePath, string text)
        {
            // The assertions run inside the task, so a null or blank argument faults the returned
            // task instead of throwing at the call.
            return Task.Run(
                async () =>
                {
                    Assert.IsNotNullOrWhiteSpace(filePath, "The specified path to the file is null or blank.");
                    Assert.IsNotNull(text, "The text to write is null.");
                    CreateDirectory(Path.GetDirectoryName(filePath));
                    // The text is copied in 4096-character chunks. Because the loop is do-while,
                    // empty text still runs one pass and leaves an empty file.
                    char[] buffer = new char[4096];
                    using (StringReader reader = new StringReader(text))
                    using (StreamWriter writer = new StreamWriter(filePath, false, new UTF8Encoding(false), 4096))
                    {
                        do
                        {
                            int read = await reader.ReadAsync(buffer, 0, 4096).ConfigureAwait(false);
                            await writer.WriteAsync(buffer, 0, read).ConfigureAwait(false);
                        }
                        while (reader.Peek() != -1);
                    }
                });
        }

        /// <summary>
        /// Writes a stream to a specified file.
        /// </summary>
        /// <param name="filePath">
        /// The path of the file.
        /// </param>
        /// <param name="stream">
        /// The stream of information which will be written to the file.
        /// </param>
        /// <returns>
        /// <see cref="Task"/> representing the asynchronous operation.
        /// </returns>
        public async Task WriteStreamAsync(string filePath, System.IO.Stream stream)
        {
            Assert.IsNotNullOrWhiteSpace(filePath, "The specified path to the file is null or blank.");
            Assert.IsNotNull(stream, "The stream to write is null.");
            CreateDirectory(Path.GetDirectoryName(filePath));
            // FileMode.Create overwrites any existing file. FileShare.None keeps other handles out
            // until the copy is done. The source is copied from its current position.
            using (System.IO.FileStream destinationStream = new System.IO.FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                await stream.CopyToAsync(destinationStream).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Opens the text file indicated by the <paramref name="filePath"/>.
        /// </summary>
        /// <param name="filePath">
        /// File path
        /// </param>
        /// <returns>
        /// The text from the file
        /// </returns>
        public Task<string> ReadTextAsync(string filePath)
        {
            // This assertion runs before Task.Run, so a blank path throws synchronously, unlike
            // WriteTextAsync.
            Assert.IsNotNullOrWhiteSpace(filePath, "The specified path to the file is null or blank.");
            return Task.Run(
                async () =>
                {
                    using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true))
                    {
                        StringBuilder builder = new StringBuilder();
                        const int BufferSize = 4096;
                        byte[] buffer = new byte[BufferSize];
                        // One Decoder is kept for the whole file so a multi-byte UTF-8 sequence
                        // split across two 4096-byte reads is held over and decoded whole. For
                        // example, a two-byte character whose first byte ends one read still
                        // decodes as one character.
                        Decoder decoder = Encoding.UTF8.GetDecoder();
                        int read;
                        while ((read = await file.ReadAsync(buffer, 0, buffer.Length)) != 0)
                        {
                            char[] value = new char[decoder.GetCharCount(buffer, 0, read)];
                            decoder.GetChars(buffer, 0, read, value, 0);
                            builder.Append(value);
                        }

                        return builder.ToString();
                    }
                });
        }

        /// <summary>
        /// Opens the file indicated by the <paramref name="filePath"/>.
        /// </summary>
        /// <param name="filePath">
        /// File path
        /// </param>
        /// <returns>
        /// The content from the file as bytes
        /// </returns>
        public async Task<byte[]> ReadBytesAsync(string filePath)
        {
            Assert.IsNotNullOrWhiteSpace(filePath, "The specified path to the file is null or blank.");
            using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true))
            {
                byte[] buffer = new byte[file.Length];
                await file.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
                return buffer;
            }
        }

        /// <summary>
        /// Opens the text file indicated by the <paramref name="path"/>.
        /// </summary>
        /// <param name="path">
        /// The <paramref name="path"/> to the file to be read.
        /// </param>
        /// <returns>
        /// The content of the file at the <paramref name="path"/> as a string.
        /// </returns>
        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        /// <summary>
        /// Writes the specified <paramref name="text"/> to the text file indicated by the <paramref name="path"/>.
        /// </summary>
        /// <param name="path">
        /// The <paramref name="path"/> to the file to write the <paramref name="text"/> to.
        /// </param>
        /// <param name="text">
        /// The text to be written to the file at the specified <paramref name="path"/>
        /// </param>
        public void WriteAllText(string path, string text)
        {
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Copy a file from the <paramref name="sourcePath"/> to the <paramref name="destinationPath"/>.
        /// </summary>
        /// <param name="sourcePath">The path of the file to copy.</param>
        /// <param name="destinationPath">The destination path of the file.</param>
        /// <param name="overwrite">Select whether or not the files should be overwritten if they already exist at destination.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        /// <exception cref="ArgumentNullException">The <paramref name="sourcePath"/> was null or blank.</exception>
        /// <exception cref="ArgumentNullException">The <paramref name="destinationPath"/> was null or blank.</exception>
        public Task CopyAsync(string sourcePath, string destinationPath, bool overwrite = false)
        {
            Assert.IsNotNullOrWhiteSpace(sourcePath, $"The {nameof(sourcePath)} was null or blank.");
            Assert.IsNotNullOrWhiteSpace(destinationPath, $"The {nameof(destinationPath)} was null or blank.");
            return Task.Run(
                () =>
                {
                    CreateDirectory(Path.GetDirectoryName(destinationPath));
                    // If the destination exists and overwrite is false, File.Copy throws
                    // IOException.
                    File.Copy(sourcePath, destinationPath, overwrite);
                });
        }

        /// <inheritdoc />
        public void Copy(string sourcePath, string destinationPath, bool overwrite = false)
        {
            Assert.IsNotNullOrWhiteSpace(sourcePath, $"The {nameof(sourcePath)} was null or blank.");
            Assert.IsNotNullOrWhiteSpace(destinationPath, $"The {nameof(destinationPath)} was null or blank.");
            CreateDirectory(Path.GetDirectoryName(destinationPath));
            File.Copy(sourcePath, destinationPath, overwrite);
        }

        /// <inheritdoc />
        public async Task CopyAllFilesAsync(string sourceDirectory, string destinationDirectory, bool overwrite = false)
        {
            // Files are copied one after another. The first failure stops the loop, and files
            // already copied stay in place. The relative path keeps the subfolder layout under
            // destinationDirectory.
            foreach (string file in Directory.EnumerateFiles(sourceDirectory, "*.*", SearchOption.AllDirectories))
            {
                string relativePath = this.GetRelativePath(sourceDirectory, file);
                await this.CopyAsync(file, Path.Combine(destinationDirectory, relativePath), overwrite);
            }
        }

        /// <summary>
        /// Get a FileStream based on the supplied path
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <param name="fileMode">Mode for the stream</param>
        /// <returns>A new <see cref="FileStream"/> object for the corresponding path</returns>
        public Stream GetFileStream(string filePath, FileMode fileMode)
        {
            Assert.IsNotNullOrWhiteSpace(filePath, "The specified path to the file is null or blank.");
            // Open mode gets read-only access and shared reading, so other readers are not
            // blocked. Every other mode uses the FileStream defaults for access and sharing.
            if (fileMode == FileMode.Open)
            {
                return new FileStream(filePath, fileMode, FileAccess.Read, FileShare.Read);
            }

            return new FileStream(filePath, fileMode);
        }

        /// <summary>
        /// Get the last write time for the given file
        /// </summary>
        /// <param name="filePath">The path of the file who's write time you want to find</param>
        /// <returns>The time of the files last write access/modification.</returns>
        public DateTime GetLastWriteTime(string filePath)
        {
            return File.GetLastWriteTime(filePath);
        }

        /// <summary>
        /// Use <see cref="XDocument"/> to open the file at the <paramref name="filePath"/>
        /// </summary>
        /// <param name="filePath">
        /// The file path.
        /// </param>
        /// <returns>
        /// An <see cref="XDocument"/>
        /// </returns>
        public XDocument GetXDocument(string filePath)
        {
            Assert.IsNotNullOrWhiteSpace(filePath, "The specified path to the file is null or blank.");
            return XDocument.Load(filePath);
        }

        /// <inheritdoc />
        [NotNull]
        public string GetVersion([NotNull] string filePath)
        {
            var fileInfo = FileVersionInfo.GetVersionInfo(filePath);
            return string.Format("{0}.{1}.{2}.{3}", fileInfo.FileMajorPart, fileInfo.FileMinorPart, fileInfo.FileBuildPart, fileInfo.FilePrivatePart);
        }

        /// <summary>
        /// Creates the directory if it doesn't exist.
        /// </summary>
        /// <param name="destinationPath">The path for the directory.</param>
        private static void CreateDirectory(string destinationPath)
        {
            if (!Directory.Exists(destinationPath))
            {
                // Missing intermediate folders are created too.
                Directory.CreateDirectory(destinationPath);
            }
        }

        /// <inheritdoc />
        public string GetRelativePath(string sourceDir, string path)
        {
            // Null and blank arguments both throw ArgumentException, not ArgumentNullException.
            if (string.IsNullOrWhiteSpace(sourceDir) || string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("The supplied arguments are invalid");
            }

            // The trailing separator makes the Uri treat sourceDir as a directory. Without it,
            // "C:\src" and "C:\src\a.txt" would give "src\a.txt" instead of "a.txt".
            var baseUri = new Uri(sourceDir.EndsWith(Path.DirectorySeparatorChar.ToString(InvariantCulture), StringComparison.OrdinalIgnoreCase) ? sourceDir : sourceDir + Path.DirectorySeparatorChar);

            // Unescaping turns "%20" back into a space. Uri paths use forward slashes, so they are
            // turned back into platform separators. For example, "C:\src\" and "C:\src\sub\x.txt"
            // give "sub\x.txt".
            var relativePath = Uri.UnescapeDataString(baseUri.MakeRelativeUri(new Uri(path)).ToString())
                .Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            if (relativePath.StartsWith("file:", StringComparison.OrdinalIgnoreCase) && relativePath.Length > 5)
            {
                relativePath = relativePath.Substring(5);
            }

            if (relativePath.StartsWith(@"\\", StringComparison.OrdinalIgnoreCase) && relativePath.Length > 3)
            {
                relativePath = relativePath.Substring(3);
            }

            return relativePath;
        }
    }
}
