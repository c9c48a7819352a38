/*
 * Supplies contextual information for SoftMotionDevice by handing each call to a private
 * SoftControlDeviceInformationContextProvider built from the same injected services. SoftMotion
 * devices therefore get the same relative-to-absolute resource path resolution and base
 * processing. The device must be castable to SoftControlDevice, because the wrapped provider casts
 * it.
 */
using System.ComponentModel.Composition;

using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.Common.Messages;
using TelriRa.SoftControlDeviceTypePlugin.Api;

namespace TelriRa.SoftControlDeviceTypePlugin
{
    [Export(typeof(IDeviceInformationContextProvider))]
    internal class SoftMotionDeviceInformationContextProvider : IDeviceInformationContextProvider
    {
        private readonly SoftControlDeviceInformationContextProvider _softControlDeviceInformationContextProvider;

        [ImportingConstructor]
        public SoftMotionDeviceInformationContextProvider(IDeviceResourceService deviceResourceService, IResourceDictionaryInjectorService resourceDictionaryInjectorService, IMessageService messageService)
        {
            _softControlDeviceInformationContextProvider = new SoftControlDeviceInformationContextProvider(deviceResourceService, resourceDictionaryInjectorService, messageService);
        }
        public System.Type SupportedType
        {
            get { return typeof(SoftMotionDevice); }
        }

        public void AddContextualInformation(IDevice device)
        {
            _softControlDeviceInformationContextProvider.AddContextualInformation(device);
        }
    }
}
