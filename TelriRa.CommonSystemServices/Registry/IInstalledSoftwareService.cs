using System;
using System.Collections.Generic;
using Microsoft.Win32;
namespace TelriRa.CommonSystemServices.Registry
{
    /// <summary>
    /// An interface for a installed software service
    /// </summary>
    public interface IInstalledSoftwareService
    {
        /// <summary>
        /// Returns the version string from a file.
        /// </summary>
        /// <param name="path">Full path to the file with the file extension. E.g. C:\Windows\notepad.exe.</param>
        Version GetFileVersion(string path);

        /// <summary>
        /// Returns the latest version of the provided software by reading the registry. Searches for nodes "DisplayName" and "DisplayVersion".
        /// </summary>
        /// <param name="softwareName">The name of the software, which should be found in the registry. E.g. "iC71 SW IDE" or "0017-P200 Software, V9.0".</param>
        /// <param name="requireExactNameMatch">Determines if the software name has to be exactly the same or if it is enough if it contains the provided name.</param>
        /// <returns>Latest version of the software or null if version could not be retrieved.</returns>
        Version GetInstalledVersion(string softwareName, bool requireExactNameMatch = false);

        /// <summary>
        /// Returns the latest version of the provided software by reading the registry. Searches for nodes "DisplayName" and "DisplayVersion".
        /// </summary>
        /// <param name="softwareName">The name of the software, which should be found in the registry. E.g. "iC71 SW IDE" or "0017-P200 Software, V9.0".</param>
        /// <param name="requireExactNameMatch">Determines if the software name has to be exactly the same or if it is enough if it contains the provided name.</param>
        /// <returns>A list with the latest version of the found software or an empty list if version could not be retrieved.</returns>
        List<Version> GetInstalledVersions(string softwareName, bool requireExactNameMatch = false);

        /// <summary>
        /// Checks if software is installed.
        /// </summary>
        /// <param name="softwareName">The name of the software to match</param>
        /// <returns>True if software is installed, otherwise false</returns>
        bool IsSoftwareInstalled(string softwareName);
    }
}
