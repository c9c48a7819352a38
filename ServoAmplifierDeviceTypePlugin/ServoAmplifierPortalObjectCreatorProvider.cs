/*
 * Creates servo amplifier portal objects from devices. It names each one after the file name,
 * without extension, of the new subproject path the project properties service gives for the
 * device's portal object name. When copied, it resets the object's CoDeSys GUID to empty.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.ServoAmplifierDeviceTypePlugin.Brand;

namespace TelriRa.ServoAmplifierDeviceTypePlugin
{
    [Export(typeof(IPortalObjectCreatorProvider))]
    internal class ServoAmplifierPortalObjectCreatorProvider : IPortalObjectCreatorProvider
    {
        private readonly IProjectPropertiesService _projectPropertiesService;

        [ImportingConstructor]
        public ServoAmplifierPortalObjectCreatorProvider(IProjectPropertiesService projectPropertiesService)
        {
            _projectPropertiesService = projectPropertiesService;
        }

        public Type SupportedType => typeof(ServoAmplifierDevice);

        public IPortalObject Create(IDevice device)
        {
            var servoAmplifierDevice = (ServoAmplifierDevice)device;
            // A null portal object name falls back to the brand default name before asking for a
            // path.
            var relativeProjectPath = _projectPropertiesService.GetRelativeNewSubprojectPath(device.PortalObjectName ?? PluginBrandTexts.DefaultServoAmplifierName);

            return new ServoAmplifierObject
                {
                    Device = servoAmplifierDevice,
                    Name = Path.GetFileNameWithoutExtension(relativeProjectPath)
                };
        }

        public IPortalObject CreateFromImport(IDevice device, string[] projectPaths, bool absolutePath)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clearing the GUID keeps a copy from sharing the source object's CoDeSys mapping
        /// identity; the cast requires an ICoDeSysMappable object.
        /// </summary>
        public void OnCopied(IPortalObject portalObject)
        {
            ((ICoDeSysMappable)portalObject).GeneratedCoDeSysGuid = Guid.Empty;
        }
    }
}
