/*
 * Exported to MEF as an editor provider, it accepts only IO slot devices and, when enumerated,
 * yields a single slot editor part given 20 as its sort index.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.DeviceEditor;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.CoDeSysDeviceTypePlugin.DeviceEditor.Private
{
    [Export(typeof (IEditorViewModelProvider))]
    internal class IOSlotDeviceEditorPartProvider : IEditorViewModelProvider
    {
        public bool CanProvide(IDevice device)
        {
            return device is Api.IOSlotDevice;
        }

        public IEnumerable<IDeviceEditorPartViewModel> Provide(IEditDevice device)
        {
            yield return
                new IOSlotDeviceEditorPartViewModel(device as Api.IOSlotDevice, 20);
        }
    }
}
