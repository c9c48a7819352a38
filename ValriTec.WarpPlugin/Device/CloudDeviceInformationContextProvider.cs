/*
 * Resolves a device's image paths to absolute ones through a device resource service, reporting
 * CloudDevice through SupportedType. The class is exported as a MEF part, and the service is
 * imported lazily, so it is created only when the first path is resolved.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.ValriTec.WarpPlugin.Utilities;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.ValriTec.WarpPlugin.Device
{
    [Export(typeof(IDeviceInformationContextProvider))]
   internal sealed class CloudDeviceInformationContextProvider : IDeviceInformationContextProvider
    {
       private readonly Lazy<IDeviceResourceService> m_ResourceService;

        [ImportingConstructor]
        public CloudDeviceInformationContextProvider(Lazy<IDeviceResourceService> resourceService)
        {
            Assert.IsNotNull(resourceService);
            m_ResourceService = resourceService;
        }

        public void AddContextualInformation(IDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            ResolveImagePaths(device);
        }

       private void ResolveImagePaths(IDevice device)
        {
            if (device.RelativeImageUri != null)
            {
                device.AbsoluteImageUri = m_ResourceService.Value.GetAbsoluteResourcePath(device.RelativeImageUri, device);
            }

            // Unlike the null-only check above, an empty catalog path is skipped here. A set
            // catalog path is overwritten in place with its absolute form, so the relative value
            // is not kept.
            if (!string.IsNullOrEmpty(device.CatalogImageUri))
            {
                device.CatalogImageUri = m_ResourceService.Value.GetAbsoluteResourcePath(device.CatalogImageUri, device);
            }
        }

        public Type SupportedType
        {
            get { return typeof(CloudDevice); }
        }
    }
}
