/*
 * Declares a factory that wraps an editable device in its edit view model; the device argument is
 * marked not null.
 */
using TelriRa.AutomationPortal.Api.Devices;
using JetBrains.Annotations;

namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
    internal interface IEditDeviceViewModelProvider
    {
        IEditDeviceViewModel Provide([NotNull] IEditDevice device);
    }
}
