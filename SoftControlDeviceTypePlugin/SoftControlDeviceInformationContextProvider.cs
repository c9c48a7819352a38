/*
 * Resolves a SoftControl device's relative resource files into absolute paths, then lets the
 * shared base provider add its own contextual information. For each of the three relative lists
 * (device description files, CODESYS archives and CODESYS libraries) it builds a matching entry
 * whose path comes from the device resource service. Each entry is appended to the corresponding
 * absolute list. The base class receives the same services, and this class keeps its own reference
 * to the resource service for the path lookups.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.Common.Messages;
using TelriRa.SoftControlDeviceTypePlugin.Api;

namespace TelriRa.SoftControlDeviceTypePlugin
{
    [Export(typeof(IDeviceInformationContextProvider))]
    internal class SoftControlDeviceInformationContextProvider : DeviceInformationContextProvider
    {
        /// <summary>
        /// Same instance that is passed to the base constructor, kept here to resolve resource
        /// paths against the device.
        /// </summary>
        private readonly IDeviceResourceService _deviceResourceService;

        [ImportingConstructor]
        public SoftControlDeviceInformationContextProvider(IDeviceResourceService deviceResourceService, IResourceDictionaryInjectorService resourceDictionaryInjectorService, IMessageService messageService) : base(deviceResourceService, resourceDictionaryInjectorService, messageService)
        {
            _deviceResourceService = deviceResourceService;
        }

        public override System.Type SupportedType
        {
            get { return typeof(SoftControlDevice); }
        }

        public override void AddContextualInformation(IDevice device)
        {
            // Throws InvalidCastException for any device that is not a SoftControlDevice,
            // including devices handed over by the SoftMotion provider.
            var softControlDevice = (SoftControlDevice)device;

            foreach (var relativeDevDescFile in softControlDevice.RelativeDevDescFiles)
            {
                var absoluteDevDescFile = new DevDescFile
                {
                    IsRelated = relativeDevDescFile.IsRelated,
                    Path = _deviceResourceService.GetAbsoluteResourcePath(relativeDevDescFile.Path, device)
                };
                // The absolute lists are appended to without being cleared first, so a second call
                // on the same device adds a second copy of every entry.
                softControlDevice.AbsoluteDevDescFiles.Add(absoluteDevDescFile);
            }

            // Archive entries carry only a path, unlike library entries, which also copy name,
            // company and version.
            softControlDevice.AbsoluteCodesysArchiveFiles.AddRange(softControlDevice.RelativeCodesysArchiveFiles.Select(x => new CodesysArchiveFile { Path = _deviceResourceService.GetAbsoluteResourcePath(x.Path, device) }));

            foreach (var relativeCodesysLibraryFile in softControlDevice.RelativeCodesysLibraryFiles)
            {
                var absoluteCodesysLibraryFile = new CodesysLibraryFile
                {
                    Name = relativeCodesysLibraryFile.Name,
                    Company = relativeCodesysLibraryFile.Company,
                    Version = relativeCodesysLibraryFile.Version,
                    Path = _deviceResourceService.GetAbsoluteResourcePath(relativeCodesysLibraryFile.Path, device)
                };
                softControlDevice.AbsoluteCodesysLibraryFiles.Add(absoluteCodesysLibraryFile);
            }
            // The base runs last, after all absolute paths are in place.
            base.AddContextualInformation(device);
        }

        protected override string GetDefaultCatalogImageUri()
        {
            return Brand.PluginBrandTexts.CatalogProductImage48;
        }
    }
}
