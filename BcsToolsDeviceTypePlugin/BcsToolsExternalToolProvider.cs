/*
 * Exported under two contracts. It attaches an external tool to a controller device's portal
 * object and also creates standalone tool instances. AddExternalTools adds a tool only when the
 * device's list has none of this type, so repeated calls leave exactly one. Provide builds a tool
 * with a null portal object. Neither method reads args.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.CommonSystemServices.IO;
using System;
using System.Linq;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.AutomationPortal.Api.Project;

namespace TelriRa.BcsToolsDeviceTypePlugin
{
    [Export(typeof(IExternalToolProvider))]
    [Export(typeof(IBcsToolsExternalToolProvider))]
    internal class BcsToolsExternalToolProvider : IBcsToolsExternalToolProvider
    {
        private readonly IProcessService _processService;
        private readonly IProjectPropertiesService _projectPropertiesService;
        private readonly IUserSettings _userSettings;
        private readonly IBcsToolsPluginService _pluginService;
        private readonly IBCSToolsStartable _bcsToolsStartable;

        [ImportingConstructor]
        public BcsToolsExternalToolProvider(IProcessService processService, IProjectPropertiesService projectPropertiesService, IUserSettings userSettings, IBcsToolsPluginService pluginService, IBCSToolsStartable bcsToolsStartable)
        {
            _processService = processService;
            _projectPropertiesService = projectPropertiesService;
            _userSettings = userSettings;
            _pluginService = pluginService;
            _bcsToolsStartable = bcsToolsStartable;
        }

        public Type SupportedType => typeof(BcsToolsControllerDevice);

        public void AddExternalTools(IPortalObject portalObject, IExternalToolArgs args)
        {
            // Throws InvalidCastException when the device is not a controller device. A null
            // device casts to null, and the next line then throws.
            BcsToolsControllerDevice bcsDevice = (BcsToolsControllerDevice)portalObject.Device;
            if (bcsDevice.ExternalTools.OfType<BcsToolsExternalTool>().Any())
            {
                return;  // Don't add more than one.
            }
            bcsDevice.ExternalTools.Add(new BcsToolsExternalTool(portalObject, _projectPropertiesService, _userSettings, _pluginService, _bcsToolsStartable));
        }

        public BcsToolsExternalTool Provide(IExternalToolArgs args)
        {
            // With no buildable, members that read it, such as Open, ProjectCreated and
            // IsBuildRequired, throw on this instance.
            var bcsTool = new BcsToolsExternalTool(null, _projectPropertiesService, _userSettings, _pluginService, _bcsToolsStartable);
            return bcsTool;
        }
    }
}
