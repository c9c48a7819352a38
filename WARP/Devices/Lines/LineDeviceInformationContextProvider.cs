namespace TelriRa.AutomationPortal.Devices.Lines
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;

    using TelriRa.AutomationPortal.Api.Devices;
    using TelriRa.AutomationPortal.Api.ResourceDictionary;
    using TelriRa.Common.Messages;

    /// <inheritdoc />
    [Export(typeof(IDeviceInformationContextProvider))]
    internal class LineDeviceInformationContextProvider : DeviceInformationContextProvider
    {
        /// <inheritdoc />
        [ImportingConstructor]
        public LineDeviceInformationContextProvider(
            IDeviceResourceService deviceResourceService,
            IResourceDictionaryInjectorService resourceDictionaryInjectorService,
            IMessageService messageService)
            : base(deviceResourceService, resourceDictionaryInjectorService, messageService)
        {
        }

        /// <inheritdoc />
        public override Type SupportedType => typeof(LineDevice);
    }
}
