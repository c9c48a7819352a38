/*
 * Supplies the device editor with a files part for CoDeSys devices. MEF exports it as an editor
 * provider and fills its three services through the importing constructor, and the host calls
 * CanProvide before Provide.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.DeviceEditor;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CommonSystemServices.IO;
using Cinch;

namespace TelriRa.CoDeSysDeviceTypePlugin.DeviceEditor.Private
{
    [Export(typeof (IEditorViewModelProvider))]
    internal class CoDeSysDeviceEditorPartProvider : IEditorViewModelProvider
    {
        private readonly IDeviceResourceService deviceResourceService;
        private readonly IFileService fileService;
        private readonly IOpenFileService openFileService;

        [ImportingConstructor]
        public CoDeSysDeviceEditorPartProvider(IDeviceResourceService deviceResourceService, IFileService fileService, IOpenFileService openFileService)
        {
            this.openFileService = openFileService;
            this.fileService = fileService;
            this.deviceResourceService = deviceResourceService;
        }

        public bool CanProvide(IDevice device)
        {
            // Matches on the runtime type, so any device implementing the CoDeSys interface
            // qualifies.
            return device is Api.ICoDeSysDevice;
        }

        public IEnumerable<IDeviceEditorPartViewModel> Provide(IEditDevice device)
        {
            // As an iterator, this builds nothing until the sequence is enumerated. The as-cast
            // gives null for a device that is not CoDeSys.
            yield return
                new CoDeSysDeviceEditorFilesPartViewModel(device as Api.ICoDeSysDevice, deviceResourceService,
                    fileService, openFileService, 30);
        }
    }
}
