using System;
using System.Threading.Tasks;
using TelriRa.IxDeviceTypePlugin.Api;

namespace TelriRa.IxDeviceTypePlugin
{
    /// <summary>
    /// Reads the device specifics (name, resolution) from an iX project's files and writes them into them.
    /// </summary>
    internal interface IIxDeviceSpecificationService
    {
        /// <summary>
        /// path is the project folder, not a file; the result holds the device name and its maximum
        /// resolution.
        /// </summary>
        Task<IxDevice> ParseDeviceSpecificationsFromIxProjectAsync(string path);

        /// <summary>
        /// Rewrites the project's files in place with the device's name and resolution.
        /// </summary>
        Task SetIxDeviceSpecificSettingsAsync(IIxDevice ixDevice, string projectPath);
    }

    /// <summary>
    /// The installed iX Developer is older than the portal supports.
    /// </summary>
    [Serializable]
    internal class VersionMismatchException : Exception
    {
        public VersionMismatchException(string message)
            : base(message)
        {
        }
    }
}
