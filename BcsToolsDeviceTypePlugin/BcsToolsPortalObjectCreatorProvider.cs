/*
 * Creates and copies portal objects for controller devices. Create asks the project properties
 * service for a new relative subproject path, named after the device's portal object name or a
 * default name when that is null. It then builds a controller object that starts out needing a
 * build and registers external tools for it, passing the path as the only argument. OnCopied gives
 * a copied object a fresh path in the same way. Creating from an import always throws.
 */
using TelriRa.AutomationPortal.Api.Data;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Devices;
using System;
using System.IO;
using TelriRa.BcsToolsDeviceTypePlugin.Brand;

namespace TelriRa.BcsToolsDeviceTypePlugin
{
    [Export(typeof(IPortalObjectCreatorProvider))]
    internal class BcsToolsPortalObjectCreatorProvider : IPortalObjectCreatorProvider
    {
        private readonly IProjectPropertiesService _projectPropertiesService;
        private readonly IExternalToolService _externalToolService;

        [ImportingConstructor]
        public BcsToolsPortalObjectCreatorProvider(IProjectPropertiesService projectPropertiesService, IExternalToolService externalToolService, IDeviceResourceService deviceResourceService)
        {
            _projectPropertiesService = projectPropertiesService;
            _externalToolService = externalToolService;
        }

        public Type SupportedType => typeof(BcsToolsControllerDevice);

        public IPortalObject Create(IDevice device)
        {
            BcsToolsControllerObject portalObject = null;
            var bcsDevice = device as BcsToolsControllerDevice;
            // This cast throws for any other device type. So whenever the initializer below reads
            // bcsDevice, the result of the as-cast above is non-null.
            var bcsToolsDevice = (BcsToolsControllerDevice)device;

            // The path is relative and includes the file name.
            var relativeSubPath = _projectPropertiesService.GetRelativeNewSubprojectPath(device.PortalObjectName ?? PluginBrandTexts.DefaultBcsToolsProjectName);
            portalObject = new BcsToolsControllerObject()
            {
                Device = bcsToolsDevice,
                FilePath = relativeSubPath,
                IsBuildRequired = true,
                Name = Path.GetFileNameWithoutExtension(relativeSubPath),
                ProjectTemplatePath = bcsDevice.ProjectTemplatePath,
            };

            _externalToolService.AddExternalTools(portalObject, new ExternalToolArgs { Args = new []{ relativeSubPath } });
            return portalObject;
        }

        public IPortalObject CreateFromImport(IDevice device, string[] projectPaths, bool absolutePath)
        {
            throw new NotSupportedException();
        }

        public void OnCopied(IPortalObject portalObject)
        {
            // Throws InvalidCastException unless the copied object is a BcsToolsControllerObject.
            var coposysObject = (BcsToolsControllerObject)portalObject;
            // The copy is given a newly generated path instead of keeping the original's FilePath.
            var projectPath = _projectPropertiesService.GetRelativeNewSubprojectPath(portalObject.Device.PortalObjectName ?? PluginBrandTexts.DefaultBcsToolsProjectName);
            coposysObject.FilePath = projectPath;
        }
    }
}
