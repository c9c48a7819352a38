/*
 * Finds devices by id or name, checks their existence, removes, reloads and saves them. It also
 * finds the portal objects whose devices are missing. DevicesUpdated tells listeners when the
 * devices change.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Devices
{
    /// <summary>
    /// Holds the devices that the installed device packages describe.
    /// </summary>
    public interface IDeviceService
    {
        event EventHandler DevicesUpdated;

        /// <summary>
        /// The clone flag is true unless the caller passes false.
        /// </summary>
        IDevice Get(string id, bool clone = true);

        IDevice GetByName(string name);

        IEnumerable<IDevice> GetAll();

        bool Exists(string deviceId);

        void Remove(string name);

        void ReloadDevices();

        Task SaveDeviceAsync(string id, Device device);

        Task SaveDeviceAsync(Device device);

        IEnumerable<IPortalObject> GetMissingDevices(IPortalObject[] portalObjects);
    }
}
