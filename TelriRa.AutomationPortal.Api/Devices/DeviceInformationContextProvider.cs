/*
 * Fills in the runtime-only absolute paths of a loaded device by passing each relative path,
 * together with the device, to the resource service's GetAbsoluteResourcePath. It works through
 * the device image, catalog image, external resources, documentation, data template, solution
 * files and their settings UI files, and, for connectable devices, the configuration templates of
 * HMI protocol targets. The device is changed in place and nothing is returned. The data template
 * is also loaded and registered as a resource dictionary once its absolute path is known.
 */
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.Common.Messages;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;

namespace TelriRa.AutomationPortal.Api.Devices
{
    [Export(typeof (IDeviceInformationContextProvider))]
    public class DeviceInformationContextProvider : IDeviceInformationContextProvider
    {
        private readonly IDeviceResourceService _deviceResourceService;
        private readonly IResourceDictionaryInjectorService _resourceDictionaryInjectorService;
        private readonly IMessageService _messageService;

        /// <summary>
        /// Protected, yet MEF can still call it through ImportingConstructor; subclasses pass the
        /// same three services.
        /// </summary>
        [ImportingConstructor]
        protected DeviceInformationContextProvider(IDeviceResourceService deviceResourceService,
                                                  IResourceDictionaryInjectorService resourceDictionaryInjectorService,
                                                  IMessageService messageService)
        {
            _deviceResourceService = deviceResourceService;
            _resourceDictionaryInjectorService = resourceDictionaryInjectorService;
            _messageService = messageService;
        }

        /// <summary>
        /// Requires a non-null argument that is a Device or a subclass of it, because the cast that
        /// follows throws otherwise.
        /// </summary>
        public virtual void AddContextualInformation(IDevice device)
        {
            if (device == null) throw new ArgumentNullException("device");

            //
            // Device
            //
            var ourDevice = (Device)device;

            //
            // ImageUri
            //
            if (ourDevice.RelativeImageUri != null)
            {
                // Runs for any non-null relative path, including an empty one.
                ourDevice.AbsoluteImageUri = _deviceResourceService.GetAbsoluteResourcePath(
                    ourDevice.RelativeImageUri, device);
            }

            //
            // CatalogImageUri
            //
            if (!string.IsNullOrEmpty(ourDevice.CatalogImageUri))
            {
                // Overwrites CatalogImageUri itself, so a second call resolves a value that is
                // already absolute; a null or empty value instead gets the default, which is
                // stored without resolution.
                ourDevice.CatalogImageUri = _deviceResourceService.GetAbsoluteResourcePath(
                    ourDevice.CatalogImageUri, device);
            }
            else
            {
                ourDevice.CatalogImageUri = GetDefaultCatalogImageUri();
            }

            //
            // ExternalResources
            //
            foreach (var externalResource in ourDevice.ExternalResources)
            {
                // Every external resource is resolved, with no check of its relative URI first.
                externalResource.AbsoluteUri =
                    _deviceResourceService.GetAbsoluteResourcePath(externalResource.RelativeUri, device);
            }
            //
            // Documentation
            //
            if (ourDevice.DocumentationPath != null)
            {
                string documentationPath = _deviceResourceService.GetAbsoluteResourcePath(
                    ourDevice.DocumentationPath, device);
                // The absolute documentation path is set only when that file exists; otherwise it
                // keeps its previous value, null on a fresh device.
                if (File.Exists(documentationPath))
                {
                    ourDevice.AbsoluteDocumentationPath = documentationPath;
                }
            }

            //
            // DataTemplateUri
            //
            var dataTemplateUri = ourDevice.RelativeDataTemplateUri;
            if (dataTemplateUri != null)
            {
                ourDevice.AbsoluteDataTemplateUri = _deviceResourceService.GetAbsoluteResourcePath(
                    dataTemplateUri, device);
                // Registration uses the absolute path just stored, so the assignment must come
                // before this call.
                LoadAndRegisterResourceDictionary(ourDevice.AbsoluteDataTemplateUri); 
            }

            //
            // Solutions
            //
            foreach (var solution in ourDevice.Solutions)
            {
                foreach (var solutionPart in solution.SolutionParts)
                {
                    foreach (var solutionFile in solutionPart.Files)
                    {
                        solutionFile.AbsoluteUri =
                            _deviceResourceService.GetAbsoluteResourcePath(solutionFile.RelativeUri, device);
                    }
                    // Only solution parts with a settings UI have a UI file to resolve.
                    if (solutionPart.SettingsUI != null)
                    {
                        solutionPart.SettingsUI.UiFile.AbsoluteUri = _deviceResourceService.GetAbsoluteResourcePath(solutionPart.SettingsUI.UiFile.RelativeUri, device);
                    }
                }
            }

            //
            // ConnectableDevice
            //
            var ourConnectableDevice = ourDevice as ConnectableDevice;
            // Only connectable devices have ports; all protocols across all ports are visited, and
            // only HMI targets among their protocol targets get a resolved configuration template
            // path.
            if (ourConnectableDevice != null)
            {
                //
                // Protocols
                //
                foreach (Protocol protocol in ourConnectableDevice.CommunicationPorts.SelectMany(p => p.Protocols))
                {
                    //
                    // ProtocolTarget
                    //
                    foreach (HmiProtocolTarget hmiProtocolTarget in protocol.ProtocolTargets.OfType<HmiProtocolTarget>())
                    {
                        hmiProtocolTarget.AbsoluteCfgFileTemplatePath =
                            _deviceResourceService.GetAbsoluteResourcePath(
                                hmiProtocolTarget.RelativeCfgFileTemplatePath, ourDevice);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a relative path that is not passed through the resource service; subclasses can
        /// override it to supply another default.
        /// </summary>
        protected virtual string GetDefaultCatalogImageUri()
        {
            return "Resources\\ProductCatalog\\CatalogImage.png";
        }

        private void LoadAndRegisterResourceDictionary(string dataTemplateUri)
        {
            _resourceDictionaryInjectorService.LoadAndRegisterResourceDictionary(dataTemplateUri);
        }

        /// <summary>
        /// Reports Device as the type this provider handles.
        /// </summary>
        public virtual Type SupportedType
        {
            get { return typeof (Device); }
        }
    }
}
