/*
 * Declares asynchronous creation of a portal object for a device, either new or built from
 * imported project paths.
 */
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.Data
{
    public interface IPortalObjectCreatorService
    {
        Task<IPortalObject> CreateAsync(IDevice device);

        /// <summary>
        /// absolutePath tells whether the projectPaths entries are absolute.
        /// </summary>
        Task<IPortalObject> CreateFromImportAsync(IDevice device, string[] projectPaths, bool absolutePath);
    }
}
