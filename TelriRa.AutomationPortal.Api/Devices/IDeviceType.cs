/*
 * Exposes only the name of a device.
 */
namespace TelriRa.AutomationPortal.Api.Devices
{
    public interface IDeviceType
    {
        string DeviceName { get; }
    }
}
