/*
 * Wraps System.IO directory operations behind IDirectoryService and exports the implementation
 * through MEF. Most members forward straight to Directory. Copy walks a tree recursively: it
 * copies each level's files one after another, then handles that level's subdirectories in
 * parallel. CopyAsync runs that same Copy on the thread pool, and GetTemporaryDirectory builds and
 * creates a fresh folder under the system temp path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;



namespace TelriRa.CommonSystemServices.IO
{
    [Export(typeof(IDirectoryService))]
    public class DirectoryService : IDirectoryService
    {
        public bool Exists(string path)
        {
            return Directory.Exists(path);
        }

        public void Create(string path)
        {
            Directory.CreateDirectory(path);
        }

        public void Delete(string path)
        {
            // Passing true removes all files and subdirectories as well; without it, deleting a
            // non-empty directory would throw IOException.
            Directory.Delete(path, true);
        }

        public void Copy(string sourceDirName, string destDirName)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("No directory found at source path: " + sourceDirName);
            }

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();

            for (int i = 0; i < files.Length; i++)
            {
                FileInfo file = files[i];
                string tempPath = Path.Combine(destDirName, file.Name);
                // Overwrite is true, so a file with the same name already at the destination is
                // replaced instead of raising IOException.
                file.CopyTo(tempPath, true);
            }

            // Each subdirectory recurses through the interface on its own thread-pool work item,
            // so sibling trees copy concurrently. ForEach returns only after every branch
            // finishes, and an exception in any branch surfaces as AggregateException.
            Parallel.ForEach(dirs,
                             subDirectory =>
                             {
                                 string tempPath = Path.Combine(destDirName, subDirectory.Name);
                                 ((IDirectoryService)this).Copy(subDirectory.FullName, tempPath);
                             });
        }

        public Task CopyAsync(string sourceDirectory, string destinationDirectory)
        {
            return Task.Run(() => ((IDirectoryService)this).Copy(sourceDirectory, destinationDirectory));
        }

        public IEnumerable<string> EnumerateDirectories(string path)
        {
            return Directory.EnumerateDirectories(path);
        }

        public IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.EnumerateFiles(path, searchPattern, searchOption);
        }

        public string[] GetFiles(string folderPath, string searchPattern)
        {
            return Directory.GetFiles(folderPath, searchPattern);
        }

        public string GetTemporaryDirectory(string directoryPath)
        {
            DirectoryInfo sourceDirectoryInfo = new DirectoryInfo(directoryPath);
            // The random segment keeps calls apart: for C:\data\Reports the result looks like
            // <temp>\<random>\Reports, so repeated calls for the same folder get distinct paths.
            string temporaryDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), sourceDirectoryInfo.Name);
            Directory.CreateDirectory(temporaryDirectory);

            return temporaryDirectory;
        }
    }
}
