/*
 * Creates ConnectableDevicePortalObject wrappers for ConnectableDevice instances. Create wraps the
 * passed device itself rather than a copy, carries over its data template key, and names the
 * portal object after the file name part of the new subproject path that the project properties
 * service returns for the device name. Import throws NotImplementedException, and copying needs no
 * follow-up.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Project;

namespace TelriRa.AutomationPortal.Api.Devices
{
    [Export(typeof(IPortalObjectCreatorProvider))]
    internal class ConnectableDevicePortalObjectCreatorProvider : IPortalObjectCreatorProvider
    {
        private readonly IProjectPropertiesService projectPropertiesService;

        [ImportingConstructor]
        public ConnectableDevicePortalObjectCreatorProvider(IProjectPropertiesService projectPropertiesService)
        {
            this.projectPropertiesService = projectPropertiesService;
        }

        public Type SupportedType
        {
            get { return typeof (ConnectableDevice); }
        }

        public IPortalObject Create(IDevice device)
        {
            // Throws InvalidCastException if the device is not a Device.
            var tempDevice = (Device)device;
            // A null PortalObjectName falls back to a default string from DeviceStrings.
            var name = device.PortalObjectName ?? global::DeviceStrings.Get(26665);

            var newDevice = tempDevice;
            var path = projectPropertiesService.GetRelativeNewSubprojectPath(name);
            // For a path such as Sub\Name.ext, Name becomes "Name"; the rest of the path is
            // discarded.
            var portalObject = new ConnectableDevicePortalObject
                                   {
                                       Device = newDevice,
                                       RelativeDataTemplateKey = newDevice.RelativeDataTemplateKey,
                                       Name = Path.GetFileNameWithoutExtension(path),
                                   };

            return portalObject;
        }

        public IPortalObject CreateFromImport(IDevice device, string[] projectPaths, bool absolutePath)
        {
            throw new NotImplementedException();
        }

        public void OnCopied(IPortalObject portalObject)
        {
        }
    }
}
