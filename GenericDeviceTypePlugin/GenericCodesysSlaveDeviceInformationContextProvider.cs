/*
 * Supplies device information context for generic CoDeSys slave devices and is exported through
 * MEF. All of the work is done by DeviceInformationContextProvider, which receives the three
 * injected services; this class only sets SupportedType.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.Common.Messages;

namespace GenericDeviceTypePlugin
{
    [Export(typeof(IDeviceInformationContextProvider))]
    internal class GenericCodesysSlaveDeviceInformationContextProvider : DeviceInformationContextProvider
    {
        [ImportingConstructor]
        public GenericCodesysSlaveDeviceInformationContextProvider(IDeviceResourceService deviceResourceService,
            IResourceDictionaryInjectorService resourceDictionaryInjectorService, IMessageService messageService)
            : base(deviceResourceService, resourceDictionaryInjectorService, messageService)
        {
        }

        public override Type SupportedType => typeof(GenericCodesysSlaveDevice);
    }
}
