/*
 * Supplies device information for controller devices through MEF. After the base class adds its
 * contextual information, each relative library file on the device is copied into a new entry. The
 * entry keeps the name, company and version, but its path is resolved to an absolute one by the
 * device resource service. The new entry is then appended to the device's absolute list.
 */
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.Common.Messages;
using System;
using System.ComponentModel.Composition;

namespace TelriRa.BcsToolsDeviceTypePlugin
{
    [Export(typeof(IDeviceInformationContextProvider))]
    internal class BcsToolsDeviceInformationContextProvider : DeviceInformationContextProvider
    {
        private readonly IDeviceResourceService _deviceResourceService;

        [ImportingConstructor]
        public BcsToolsDeviceInformationContextProvider(IDeviceResourceService deviceResourceService, IResourceDictionaryInjectorService resourceDictionaryInjectorService, IMessageService messageService)
            : base(deviceResourceService, resourceDictionaryInjectorService, messageService)
        {
            _deviceResourceService = deviceResourceService;
        }

        public override void AddContextualInformation(IDevice device)
        {
            base.AddContextualInformation(device);
            // The cast throws InvalidCastException for a device that does not implement
            // IBcsToolsDevice.
            var bcsDevice = (IBcsToolsDevice)device;
            foreach (var codesysFile in bcsDevice.RelativeCodesysLibraryFiles)
            {
                var newFile = new CodesysLibraryFile {
                    Name = codesysFile.Name,
                    Company = codesysFile.Company,
                    Version = codesysFile.Version,
                    Path = _deviceResourceService.GetAbsoluteResourcePath(codesysFile.Path, device),
                };

                // The absolute list is not cleared first, so each call appends one entry per
                // relative file.
                bcsDevice.AbsoluteCodesysLibraryFiles.Add(newFile);
            }
        }

        public override Type SupportedType => typeof(BcsToolsControllerDevice);

        protected override string GetDefaultCatalogImageUri()
        {
            return "Images/bcs_tools_logo_16x16.png";
        }
    }
}
