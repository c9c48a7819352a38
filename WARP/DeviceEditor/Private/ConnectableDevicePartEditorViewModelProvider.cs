/*
 * Supplies the ports editor part for connectable devices: CanProvide accepts only
 * IConnectableDevice, and Provide yields that single part.
 */
namespace TelriRa.AutomationPortal.DeviceEditor.Private
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using TelriRa.AutomationPortal.Api.DeviceEditor;
    using TelriRa.AutomationPortal.Api.Devices;
    using TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels;

    /// <summary>
    /// Exported through MEF so it can be discovered as an editor view model provider.
    /// </summary>
    [Export(typeof(IEditorViewModelProvider))]
    internal class ConnectableDevicePartEditorViewModelProvider : IEditorViewModelProvider
    {
        public bool CanProvide(IDevice device)
        {
            return device is IConnectableDevice;
        }

        public IEnumerable<IDeviceEditorPartViewModel> Provide(IEditDevice device)
        {
            // Because Provide is an iterator, each enumeration builds a new view model.
            yield return new PortsDeviceEditorPartViewModel(device, 3);
        }
    }
}
