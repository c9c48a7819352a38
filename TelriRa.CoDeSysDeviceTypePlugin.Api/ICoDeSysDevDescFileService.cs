/*
 * Reads device information for a path, either as a CoDeSysDeviceInfo or as three out values
 * through the bool overload.
 */
using Portal.Api.Contract;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    public interface ICoDeSysDevDescFileService
    {

        CoDeSysDeviceInfo GetDeviceInfo(string path);

        bool GetDeviceInfo(string path, out int deviceType, out string deviceId, out string deviceVersion);
    }
}
