/*
 * Supplies contextual information for CoDeSys controller devices and is exported through MEF as an
 * IDeviceInformationContextProvider. For each device it resolves the relative DevDesc, archive and
 * library entries to absolute resource paths through the device resource service. It stores the
 * results in the matching absolute lists and then defers to the base provider. The conversion runs
 * only while the absolute DevDesc list is still empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.Common.Messages;
using TelriRa.CoDeSysDeviceTypePlugin.Api;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
    [Export(typeof(IDeviceInformationContextProvider))]
    internal class CoDeSysDeviceInformationContextProvider : DeviceInformationContextProvider
    {
        private readonly IDeviceResourceService m_DeviceResourceService;

        [ImportingConstructor]
        public CoDeSysDeviceInformationContextProvider(IDeviceResourceService deviceResourceService,
            IResourceDictionaryInjectorService resourceDictionaryInjectorService, IMessageService messageService)
            : base(deviceResourceService, resourceDictionaryInjectorService, messageService)
        {
            m_DeviceResourceService = deviceResourceService;
        }

        public override Type SupportedType => typeof(CoDeSysControllerDevice);

        public override void AddContextualInformation(IDevice device)
        {
            // A device that is not a CoDeSysControllerDevice makes this cast throw
            // InvalidCastException.
            var csDevice = (CoDeSysControllerDevice) device;

            // Only add the DevDesc files once otherwise they will be added several times.
            if (!csDevice.AbsoluteDevDescFiles.Any())
            {
                foreach (var devDescFile in csDevice.RelativeDevDescFiles)
                {
                    // IsRelated is copied unchanged; only the path is resolved against the
                    // device's resources.
                    var newDevDescFile = new DevDescFile
                    {
                        IsRelated = devDescFile.IsRelated,
                        Path = m_DeviceResourceService.GetAbsoluteResourcePath(devDescFile.Path, device)
                    };

                    csDevice.AbsoluteDevDescFiles.Add(newDevDescFile);
                }

                // Archive entries carry only a path, so only the path is resolved; library entries
                // below also copy name, company and version.
                csDevice.AbsoluteCodesysArchiveFiles.AddRange(
                    csDevice.RelativeCodesysArchiveFiles.Select(x =>
                        new CodesysArchiveFile {Path = m_DeviceResourceService.GetAbsoluteResourcePath(x.Path, device)}));

                foreach (var codesysLibraryFile in csDevice.RelativeCodesysLibraryFiles)
                {
                    var newCodesysLibraryFile = new CodesysLibraryFile
                    {
                        Name = codesysLibraryFile.Name,
                        Company = codesysLibraryFile.Company,
                        Version = codesysLibraryFile.Version,
                        Path = m_DeviceResourceService.GetAbsoluteResourcePath(codesysLibraryFile.Path, device)
                    };

                    csDevice.AbsoluteCodesysLibraryFiles.Add(newCodesysLibraryFile);
                }
            }

            // Runs on every call, including when the absolute lists were already filled.
            base.AddContextualInformation(device);
        }

        protected override string GetDefaultCatalogImageUri()
        {
            return "pack://application:,,,/CoDeSysDeviceTypePlugin;component/Images/CoDeSys_device_48.png";
        }
    }
}
