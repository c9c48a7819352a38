/*
 * Registers IxDevice with the device information context machinery by exporting a
 * DeviceInformationContextProvider subclass. It passes its services to the base class, declares
 * IxDevice as the supported type, and supplies the default catalog image URI.
 */
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.Common.Messages;
using ApiTexts = TelriRa.AutomationPortal.Api.ApiTexts;
using System;
using System.ComponentModel.Composition;

namespace TelriRa.IxDeviceTypePlugin
{
    /// <summary>
    /// <see cref="DeviceInformationContextProvider"/> for <see cref="IxDevice"/>.
    /// </summary>
    [Export(typeof(IDeviceInformationContextProvider))]
    internal class IxDeviceInformationContextProvider : DeviceInformationContextProvider
    {
        private readonly IDeviceResourceService deviceResourceService;

        /// <inheritdoc/>
        [ImportingConstructor]
        public IxDeviceInformationContextProvider(IDeviceResourceService deviceResourceService, IResourceDictionaryInjectorService resourceDictionaryInjectorService, IMessageService messageService) : base(deviceResourceService, resourceDictionaryInjectorService, messageService)
        {
            this.deviceResourceService = deviceResourceService;
        }

        /// <inheritdoc/>
        public override Type SupportedType => typeof(IxDevice);

        /// <summary>
        /// The default catalog image comes from the shared API texts rather than a device-specific
        /// resource.
        /// </summary>
        protected override string GetDefaultCatalogImageUri()
        {
            return ApiTexts.TestDefaultCatalogImageUri;
        }
    }
}
