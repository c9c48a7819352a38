/*
 * Declares a factory that wraps one device found by a network scan in its view model.
 */
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.Devices.ScanNetwork.ViewModels
{
    public interface IScannedNetworkDeviceViewModelProvider
    {
        ScannedNetworkDeviceViewModel Provide(IScannedNetworkDevice networkDevice);
    }
}
