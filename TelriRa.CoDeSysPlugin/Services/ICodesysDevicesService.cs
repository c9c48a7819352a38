/*
 * Contract for importing devices from a path, looking up a device's version or identification, and
 * clearing cached data. The specificVersion argument defaults to null.
 */
using System.ComponentModel.Composition;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.DeviceObject;

namespace TelriRa.CoDeSysPlugin.Services
{
    public interface ICodesysDevicesService
    {
        void Import(string path);

        string GetDeviceVersion(int deviceType, string deviceId, string specificVersion = null);

        IDeviceIdentification GetDeviceIdentification(string deviceName);

        void ClearCache();
    }

}
