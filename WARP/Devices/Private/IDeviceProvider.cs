using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.Devices.Private
{
    /// <summary>
    /// A source of device descriptions; the device service loads the devices of every provider.
    /// </summary>
    internal interface IDeviceProvider
    {
        /// <summary>
        /// Loads the devices, keyed by device id.
        /// </summary>
        IDictionary<string, DeviceData> LoadDevices();
    }
}
