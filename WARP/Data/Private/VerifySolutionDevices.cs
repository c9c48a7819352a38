/*
 * Checks stored solution devices against their device files on disk by recomputing an MD5 checksum
 * of each file. VerifyAllDevices pulls every SolutionPortalObject from the repository that has
 * both a stored checksum and a device, and passes each one to the single-object check. That check
 * compares the stored string with a fresh hash and posts a localized warning through the message
 * service when they differ.
 */
namespace TelriRa.AutomationPortal.Data.Private
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;

    using TelriRa.AutomationPortal.Api.AutomationSolution;
    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Devices;
    using TelriRa.AutomationPortal.Api.Repository;
    using TelriRa.Common.Messages;

    [Export(typeof(IVerifySolutionDevices))]
    internal class VerifySolutionDevices : IVerifySolutionDevices
    {
        private readonly IRepository<IPortalObject> archive;
        private readonly IMessageService messageService;

        [ImportingConstructor]
        public VerifySolutionDevices(IRepository<IPortalObject> archive, IMessageService messageService)
        {
            this.archive = archive;
            this.messageService = messageService;
        }

        public void VerifyAllDevices()
        {
            // Objects without a checksum or device are skipped, so GetChecksum never receives a
            // null device from this path.
            foreach (var currentSolutionDevice in this.archive.GetAll().OfType<SolutionPortalObject>().Where(c => !string.IsNullOrEmpty(c.DeviceChecksum) && c.Device != null))
            {
                this.VerifyDeviceMatchesProductCatalogDevice(currentSolutionDevice);
            }
        }

        public void VerifyDeviceMatchesProductCatalogDevice(SolutionPortalObject solutionPortalObject)
        {
            // An unreadable file yields null, which never equals a non-empty stored checksum, so
            // it also raises the warning.
            if (solutionPortalObject.DeviceChecksum != this.GetChecksum(solutionPortalObject.Device))
            {
                this.messageService.AddMessage("Corrupted solution device".Localize(), string.Format("The solution device '{0}' has changed since the solution was built.".Localize(), solutionPortalObject.Name), LogLevel.Warning);
            }
        }

        private string GetChecksum(Device device)
        {
            using (var md5 = MD5.Create())
            {
                try
                {
                    using (var stream = File.OpenRead(device.DeviceFilePath))
                    {
                        // Produces uppercase hex pairs joined by hyphens, such as "0A-1B-…", so
                        // stored checksums must use this format to match.
                        return BitConverter.ToString(md5.ComputeHash(stream));
                    }
                }
                catch (IOException)
                {
                    // Read and permission failures become null instead of propagating.
                    return null;
                }
                catch (UnauthorizedAccessException)
                {
                    return null;
                }
            }
        }
    }
}
