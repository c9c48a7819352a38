/*
 * CanProvide tells whether Provide supplies device editor part view models for a device.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.Api.DeviceEditor
{
    public interface IEditorViewModelProvider
    {
        bool CanProvide(IDevice device);

        IEnumerable<IDeviceEditorPartViewModel> Provide(IEditDevice device);
    }
}
