/*
 * Editor part view model that adds no members of its own; its constructor forwards the device and
 * id to the base class.
 */
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
    class ImagesDeviceEditorPartViewModel : DeviceEditorPartViewModelBase
    {
        public ImagesDeviceEditorPartViewModel(IEditDevice device, int id) : base(device, id)
        {
        }
    }
}
