/*
 * Adds runtime context to servo amplifier devices. Each relative device description file is turned
 * into an absolute path by the device resource service and appended to the device's absolute list,
 * which the EtherCAT connection provider later copies from. This happens before the base
 * provider's own contextual work runs. It also names the catalog image used by default.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.Common.Messages;

namespace TelriRa.ServoAmplifierDeviceTypePlugin
{
    [Export(typeof(IDeviceInformationContextProvider))]
    internal class ServoAmplifierDeviceInformationContextProvider : DeviceInformationContextProvider
    {
        private readonly IDeviceResourceService _deviceResourceService;

        [ImportingConstructor]
        public ServoAmplifierDeviceInformationContextProvider(IDeviceResourceService deviceResourceService,
            IResourceDictionaryInjectorService resourceDictionaryInjectorService, IMessageService messageService) :
            base(deviceResourceService, resourceDictionaryInjectorService, messageService)
        {
            // Kept here as well because the override needs it for path resolution.
            _deviceResourceService = deviceResourceService;
        }

        public override Type SupportedType => typeof(ServoAmplifierDevice);

        public override void AddContextualInformation(IDevice device)
        {
            // Throws InvalidCastException for any device that is not a ServoAmplifierDevice.
            var phoenixContactDevice = (ServoAmplifierDevice)device;
            foreach (var devDescFile in phoenixContactDevice.RelativeDevDescFiles)
            {
                var devDescFileWithAbsolutePath = new DevDescFile
                {
                    IsRelated = devDescFile.IsRelated,
                    Path = _deviceResourceService.GetAbsoluteResourcePath(devDescFile.Path, device)
                };
                // The absolute list is not cleared first, so a second call for the same device
                // adds every file again.
                phoenixContactDevice.AbsoluteDevDescFiles.Add(devDescFileWithAbsolutePath);
            }

            // Runs after the absolute paths exist, so base logic sees the completed list.
            base.AddContextualInformation(device);
        }

        protected override string GetDefaultCatalogImageUri()
        {
	        // WPF pack URI to the image embedded in this assembly under Resources/Assets.
	        return "pack://application:,,,/ServoAmplifierDeviceTypePlugin;component/Resources/Assets/ServoAmplifier.png";
        }
    }
}
