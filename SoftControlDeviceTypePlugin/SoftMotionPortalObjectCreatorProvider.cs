/*
 * Creates portal objects for SoftMotionDevice by delegating to a private
 * SoftControlPortalObjectCreatorProvider. The results are SoftControlObject instances with the
 * same paths, build flag and external tools. Only Create differs: it renames the new object from
 * the SoftMotion default name. Import and copy are passed through unchanged.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;

using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.SoftControlDeviceTypePlugin.Api;
using TelriRa.SoftControlDeviceTypePlugin.Brand;

namespace TelriRa.SoftControlDeviceTypePlugin
{
    [Export(typeof(IPortalObjectCreatorProvider))]
    internal class SoftMotionPortalObjectCreatorProvider : IPortalObjectCreatorProvider
    {
        private readonly IProjectPropertiesService _projectPropertiesService;
        private readonly SoftControlPortalObjectCreatorProvider _softControlPortalObjectCreatorProvider;

        [ImportingConstructor]
        public SoftMotionPortalObjectCreatorProvider(IProjectPropertiesService projectPropertiesService, IExternalToolService externalToolService)
        {
            _projectPropertiesService = projectPropertiesService;
            _softControlPortalObjectCreatorProvider = new SoftControlPortalObjectCreatorProvider(projectPropertiesService, externalToolService);
        }

        public Type SupportedType
        {
            get { return typeof(SoftMotionDevice); }
        }

        public IPortalObject Create(IDevice device)
        {
            var softMotionDevice = _softControlPortalObjectCreatorProvider.Create(device);
            // Runs after the inner Create has already named the object and added its tools. The
            // name is replaced from another subproject path lookup, which falls back to the
            // SoftMotion default when the device has no portal object name, with the extension
            // stripped.
            softMotionDevice.Name= Path.GetFileNameWithoutExtension(_projectPropertiesService.GetRelativeNewSubprojectPath(device.PortalObjectName ?? PluginBrandTexts.DefaultSoftMotionName));
            return softMotionDevice;
        }

        public IPortalObject CreateFromImport(IDevice device, string[] projectPaths, bool absolutePath)
        {
            return _softControlPortalObjectCreatorProvider.CreateFromImport(device, projectPaths, absolutePath);
        }

        public void OnCopied(IPortalObject portalObject)
        {
            _softControlPortalObjectCreatorProvider.OnCopied(portalObject);
        }
    }
}
