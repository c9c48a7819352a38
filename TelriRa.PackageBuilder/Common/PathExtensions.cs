/*
 * Normalises and checks file paths typed by a user. TrimCitation strips one matching pair of
 * surrounding double or single quotes. IsAbsolutePath runs it first, so a quoted path is judged by
 * its unquoted text. Both methods are static and keep no state.
 */
using System;
using System.IO;

namespace TelriRa.PackageBuilder.Common
{
    public static class PathExtensions
    {
        /// <summary>User might select path in quotes because they contain sensitive characters (like space).
        /// Determine if path is cited then remove citation</summary>
        /// <param name="path">Possibly cited absolute file path</param>
        public static string TrimCitation(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            // Only a path that begins and ends with the same kind of quote reaches the Substring.
            // For example, C:\My Files\a.txt wrapped in double quotes yields C:\My Files\a.txt,
            // while a path opening with " and closing with ' is returned unchanged.
            if (!path.StartsWith("\"", StringComparison.OrdinalIgnoreCase) || !path.EndsWith("\"", StringComparison.OrdinalIgnoreCase))
            {
                if (!path.StartsWith("\'", StringComparison.OrdinalIgnoreCase) || !path.EndsWith("\'", StringComparison.OrdinalIgnoreCase))
                {
                    return path;
                }
            }
            return path.Substring(1, path.Length - 2);
        }

        public static bool IsAbsolutePath(string path)
        {
            // This check runs before trimming, so very short input fails without reaching the Path
            // APIs.
            if (string.IsNullOrWhiteSpace(path) || path.Length < 2)
            {
                return false;
            }

            string tempPath = TrimCitation(path);

            // From http://stackoverflow.com/questions/16110179/test-an-absolute-path-with-net
            if (tempPath.IndexOfAny(Path.GetInvalidPathChars()) != -1 || !Path.IsPathRooted(tempPath))
            {
                return false;
            }

            string pathRoot = Path.GetPathRoot(tempPath);
            // A root of two characters or fewer is rejected, such as the drive-relative C: or a
            // lone backslash. The single slash root is let through so Unix-style rooted paths
            // pass.
            if (pathRoot.Length <= 2 && pathRoot != @"/")
            {
                return false;
            }

            // Rejects a path that is nothing but a root starting with two backslashes and holding
            // no further backslash after them, for example \\server with no share part.
            if (pathRoot == tempPath && pathRoot.StartsWith(@"\\", StringComparison.OrdinalIgnoreCase) && pathRoot.IndexOf('\\', 2) == -1)
            {
                return false;
            }

            return true;
        }
    }
}
