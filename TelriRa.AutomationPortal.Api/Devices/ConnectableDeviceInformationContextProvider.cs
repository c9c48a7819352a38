/*
 * Exported information context provider for ConnectableDevice. It passes its imported resource,
 * injector and message services straight to the base class and only overrides SupportedType to
 * report ConnectableDevice instead of the base type.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.Common.Messages;

namespace TelriRa.AutomationPortal.Api.Devices
{
    [Export(typeof (IDeviceInformationContextProvider))]
    public class ConnectableDeviceInformationContextProvider : DeviceInformationContextProvider
    {
        [ImportingConstructor]
        protected ConnectableDeviceInformationContextProvider(IDeviceResourceService deviceResourceService,
                                                              IResourceDictionaryInjectorService
                                                                  resourceDictionaryInjectorService,
                                                              IMessageService messageService)
            : base(deviceResourceService, resourceDictionaryInjectorService, messageService)
        {
        }

        public override Type SupportedType
        {
            get { return typeof (ConnectableDevice); }
        }
    }
}
