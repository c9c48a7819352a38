/*
 * Supplies contextual information for IO devices. At construction it loads the plug-in's
 * Generic.xaml resource dictionary and registers it with the injector service. When asked to add
 * context, it turns a slave device's relative DevDesc file paths into absolute ones and then hands
 * the device to the shared base provider.
 */
namespace TelriRa.IODeviceTypePlugin
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Devices;
    using TelriRa.AutomationPortal.Api.ResourceDictionary;
    using TelriRa.CoDeSysDeviceTypePlugin.Api;
    using TelriRa.Common.Messages;

    [Export(typeof(IDeviceInformationContextProvider))]
    internal class IODeviceInformationContextProvider : DeviceInformationContextProvider
    {
        private readonly IDeviceResourceService deviceResourceService;
        private readonly IResourceDictionaryInjectorService resourceDictionaryInjectorService;

        [ImportingConstructor]
        public IODeviceInformationContextProvider(IDeviceResourceService deviceResourceService, IResourceDictionaryInjectorService resourceDictionaryInjectorService, IMessageService messageService)
          : base(deviceResourceService, resourceDictionaryInjectorService, messageService)
        {
            this.deviceResourceService = deviceResourceService;
            this.resourceDictionaryInjectorService = resourceDictionaryInjectorService;

            // If loading or registering the dictionary fails, the exception is written to the
            // console and swallowed, so the provider is still created, just without these
            // resources.
            try
            {
                var dictionary = Application.LoadComponent(new Uri("/IODeviceTypePlugin.Core;component/UI/Themes/Generic.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;

                this.resourceDictionaryInjectorService.RegisterResourceDictionary(dictionary);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public override Type SupportedType
        {
            get { return typeof(IODevice); }
        }

        public override void AddContextualInformation(IDevice device)
        {
            // Both casts require the device to be an IODeviceBase and a CodeSysSlaveDevice; any
            // other device throws InvalidCastException here.
            var ioDevice = (IODeviceBase)device;
            var codeSysSlaveDevice = (CodeSysSlaveDevice)ioDevice;

            // When absolute paths already exist, the method returns without resolving them again
            // and without calling the base implementation, so repeated calls never append
            // duplicates.
            if (codeSysSlaveDevice.AbsoluteDevDescFiles.Any())
            {
                return;
            }

            foreach (var file in codeSysSlaveDevice.RelativeDevDescFiles)
            {
                // Each relative entry keeps its IsRelated flag; only its path is resolved, against
                // this device, by the resource service.
                DevDescFile devDescFile = new DevDescFile { IsRelated = file.IsRelated, Path = this.deviceResourceService.GetAbsoluteResourcePath(file.Path, device) };
                codeSysSlaveDevice.AbsoluteDevDescFiles.Add(devDescFile);
            }

            base.AddContextualInformation(device);
        }

        /// <summary>
        /// Pack URI of an icon embedded in this assembly.
        /// </summary>
        protected override string GetDefaultCatalogImageUri()
        {
            return "/IODeviceTypePlugin.Core;component/UI/Images/IODeviceIcon.png";
        }
    }
}
