/*
 * Gives the standard and custom-device resource roots and resolves relative resource paths for a
 * device.
 */
namespace TelriRa.AutomationPortal.Api.Devices
{
    public interface IDeviceResourceService
    {
        string ResourcePath { get; }

        string CustomDevicesResourcePath { get; }

        string GetAbsoluteResourcePath(string relativeResourcePath, IDevice device);
    }
}
