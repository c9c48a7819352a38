/*
 * Creates CoDeSys external tools and is exported under both ICoDeSysExternalToolProvider and
 * IExternalToolProvider. The injected project properties service, plugin service and startable are
 * passed into each tool it creates. AddExternalTools attaches a tool to the portal object's device
 * unless one is already present. Provide returns a tool that has no portal object.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.CoDeSysDeviceTypePlugin.Api;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
    [Export(typeof(ICoDeSysExternalToolProvider))]
    [Export(typeof(IExternalToolProvider))]
    internal class CoDeSysExternalToolProvider : ICoDeSysExternalToolProvider
    {
        private readonly IProjectPropertiesService m_ProjectPropertiesService;
        private readonly IPluginService m_PluginService;
        private readonly ICoDeSysStartable m_CoDeSysStartable;

        [ImportingConstructor]
        public CoDeSysExternalToolProvider(
            IProjectPropertiesService projectPropertiesService, 
            IPluginService pluginService,
            ICoDeSysStartable coDeSysStartable)
        {
            m_ProjectPropertiesService = projectPropertiesService;
            m_CoDeSysStartable = coDeSysStartable;
            m_PluginService = pluginService;
        }

        public Type SupportedType => typeof(CoDeSysControllerDevice);

        public void AddExternalTools(IPortalObject portalObject, IExternalToolArgs args)
        {
            if (portalObject == null)
            {
                throw new ArgumentNullException(nameof(portalObject));
            }

            //We should only have one external tool pr. device type
            var dev = (CoDeSysControllerDevice) portalObject.Device;
            // Checking by tool type keeps repeated calls from adding a second CoDeSys tool to the
            // same device.
            if (dev.ExternalTools.OfType<CoDeSysExternalTool>().Any())
            {
                return;
            }
            dev.ExternalTools.Add(new CoDeSysExternalTool(portalObject, m_ProjectPropertiesService, m_PluginService, m_CoDeSysStartable));
        }

        public CoDeSysExternalTool Provide(IExternalToolArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            // args is only checked for null and is otherwise unused; the tool gets a null portal
            // object, so it is bound to no device.
            return new CoDeSysExternalTool(null, m_ProjectPropertiesService, m_PluginService, m_CoDeSysStartable);
        }
    }
}
