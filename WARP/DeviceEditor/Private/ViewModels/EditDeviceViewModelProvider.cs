/*
 * Builds the edit view model for a device. MEF injects the device resource service, the resource
 * dictionary injector and every exported IEditorViewModelProvider into the constructor. Provide
 * hands all three to a new EditedDeviceViewModel together with the device.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.DeviceEditor;
using TelriRa.AutomationPortal.Api.ResourceDictionary;

namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
    [Export(typeof(IEditDeviceViewModelProvider))]
    class EditDeviceViewModelProvider : IEditDeviceViewModelProvider
    {
        readonly IDeviceResourceService deviceResourceService;
        readonly IResourceDictionaryInjectorService resourceDictionaryInjector;
        readonly IEnumerable<IEditorViewModelProvider> editorViewModelProviders;

        [ImportingConstructor]
        public EditDeviceViewModelProvider(IDeviceResourceService deviceResourceService,
            IResourceDictionaryInjectorService resourceDictionaryInjector,
            [ImportMany] IEnumerable<IEditorViewModelProvider> editorViewModelProviders)
        {
            this.deviceResourceService = deviceResourceService;
            this.resourceDictionaryInjector = resourceDictionaryInjector;
            this.editorViewModelProviders = editorViewModelProviders;
        }

        /// <inheritdoc cref="IEditDeviceViewModelProvider"/>
        public IEditDeviceViewModel Provide(IEditDevice device)
        {
            // Nothing is cached, so each call returns a fresh view model even when the same device
            // is passed again.
            return new EditedDeviceViewModel(device, deviceResourceService, resourceDictionaryInjector, editorViewModelProviders);
        }
    }
}
