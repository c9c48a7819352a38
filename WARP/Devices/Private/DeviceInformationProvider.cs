/*
 * Passes a device to the context provider registered for its runtime type, and that provider adds
 * contextual information to the device. The constructor takes every exported
 * IDeviceInformationContextProvider through MEF and indexes them by SupportedType once, so each
 * later call is only a lookup.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Composition;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.AutomationPortal.Devices.Private
{
    [Export(typeof (IDeviceInformationProvider))]
    internal class DeviceInformationProvider : IDeviceInformationProvider
    {
        /// <summary>
        /// Providers are keyed by each provider's SupportedType, filled once in the constructor and
        /// only read afterwards.
        /// </summary>
        private readonly TypeBasedProviders<IDeviceInformationContextProvider>
            _deviceInformationContextProviders;

        [ImportingConstructor]
        public DeviceInformationProvider([ImportMany] IEnumerable<IDeviceInformationContextProvider> deviceInformationContextProviders)
        {
            _deviceInformationContextProviders =
                new TypeBasedProviders<
                    IDeviceInformationContextProvider>(deviceInformationContextProviders,
                    provider => provider.SupportedType);
        }

        public void AddContextualInformation(IDevice device)
        {
            Assert.IsNotNull(device, nameof (device));

            // The lookup uses the device's runtime type, not the declared IDevice type.
            var contextProvider =
                _deviceInformationContextProviders.Provide(
                    device.GetType(), true);

            contextProvider.AddContextualInformation(device);
        }
    }
}
