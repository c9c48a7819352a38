/*
 * Supplies editor parts for any device, because CanProvide accepts every device unconditionally.
 * Provide yields identification, properties and BOM info part view models, passing them the
 * numbers 1, 2 and 4.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.DeviceEditor;
using TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels;

namespace TelriRa.AutomationPortal.DeviceEditor.Private
{
    [Export(typeof(IEditorViewModelProvider))]
    class GlobalPartEditorViewModelProvider : IEditorViewModelProvider
    {
        public bool CanProvide(IDevice device)
        {
            return true;
        }

        /// <summary>
        /// Because this is an iterator, new view models are built each time the result is
        /// enumerated, not when Provide is called.
        /// </summary>
        public IEnumerable<IDeviceEditorPartViewModel> Provide(IEditDevice device)
        {
            yield return new IdentificationDeviceEditorPartViewModel(device, 1);
            yield return new PropertiesDeviceEditorPartViewModel(device, 2);
            yield return new BomInfoDeviceEditorPartViewModel(device, 4);
        }
    }
}
