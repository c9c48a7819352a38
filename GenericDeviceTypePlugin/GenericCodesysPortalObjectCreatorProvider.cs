/*
 * Builds the portal object for a generic CoDeSys slave device and is exported through MEF so the
 * host can find it by SupportedType. Create takes the device, derives a display name from a new
 * subproject path, wraps the device in a GenericCodesysSlaveObject and logs the creation. Import
 * is not handled, and copying clears the generated CoDeSys GUID.
 */
using System;

using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.CoDeSysPlugin.Contract;

namespace GenericDeviceTypePlugin
{
    [Export(typeof(IPortalObjectCreatorProvider))]
    internal class GenericCodesysPortalObjectCreatorProvider : IPortalObjectCreatorProvider
    {
        private readonly ILoggerFacade _logger;
        private readonly IProjectPropertiesService _projectPropertiesService;

        [ImportingConstructor]
        public GenericCodesysPortalObjectCreatorProvider(ILoggerFacade logger, IProjectPropertiesService projectPropertiesService)
        {
            _logger = logger;
            _projectPropertiesService = projectPropertiesService;
        }

        public Type SupportedType => typeof(GenericCodesysSlaveDevice);

        public IPortalObject Create(IDevice device)
        {
            GenericCodesysSlaveObject createdObject = default;

            // The direct cast throws InvalidCastException for any device that is not a
            // GenericCodesysSlaveDevice.
            var slaveDevice = (GenericCodesysSlaveDevice)device;

            // When the device has no PortalObjectName, the plugin's default module name is used
            // instead.
            var nodePath = _projectPropertiesService.GetRelativeNewSubprojectPath(device.PortalObjectName ?? PluginTexts.NewModuleName);

            createdObject = new GenericCodesysSlaveObject
            {
                Device = slaveDevice,
                Name = Path.GetFileNameWithoutExtension(nodePath),
            };

            _logger.Info(string.Format(PluginTexts.CreatedObjectLogFormat, nameof(GenericCodesysSlaveDevice), createdObject.Name, createdObject.Id), PluginTexts.CreatedObjectSource, PluginTexts.CompanyName);

            return createdObject;
        }

        public IPortalObject CreateFromImport(IDevice device, string[] projectPaths, bool absolutePath)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Resets the GUID so a copy does not keep the GUID of the object it was copied from; the
        /// cast requires the copied object to implement ICoDeSysMappable.
        /// </summary>
        public void OnCopied(IPortalObject portalObject)
        {
            ((ICoDeSysMappable)portalObject).GeneratedCoDeSysGuid = Guid.Empty;
        }
    }
}
