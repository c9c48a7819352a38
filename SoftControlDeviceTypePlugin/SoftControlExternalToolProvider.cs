/*
 * Serves as the exported external tool provider for SoftControlDevice and replaces a portal
 * object's device tools with one Ix tool and one CODESYS tool. Project properties, user settings,
 * the plugin service and the CODESYS starter arrive through MEF constructor injection. The Ix API
 * service and Ix starter are fetched from the global ServiceLocator on each call.
 */
using System;
using System.ComponentModel.Composition;

using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.CoDeSysDeviceTypePlugin;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.IxDeviceTypePlugin.Api;
using TelriRa.SoftControlDeviceTypePlugin.Api;

using Microsoft.Practices.ServiceLocation;

namespace TelriRa.SoftControlDeviceTypePlugin
{
    [Export(typeof(IExternalToolProvider))]
    internal class SoftControlExternalToolProvider : IExternalToolProvider
    {
        private readonly IProjectPropertiesService _projectPropertiesService;
        private readonly IUserSettings _userSettings;

        private readonly IPluginService _pluginService;
        private readonly ICoDeSysStartable _coDeSysStartable;

        [ImportingConstructor]
        public SoftControlExternalToolProvider(IProjectPropertiesService projectPropertiesService, IUserSettings userSettings, IPluginService pluginService, ICoDeSysStartable coDeSysStartable)
        {
            _projectPropertiesService = projectPropertiesService;
            _userSettings = userSettings;

            _pluginService = pluginService;
            _coDeSysStartable = coDeSysStartable;
        }

        public Type SupportedType
        {
            get { return typeof(SoftControlDevice); }
        }

        public void AddExternalTools(IPortalObject portalObject, IExternalToolArgs args)
        {
            if (portalObject == null)
            {
                throw new ArgumentNullException(nameof(portalObject));
            }

            // Only the length of args.Args is checked; its values are not read here. With fewer
            // than two entries the existing tools are left untouched.
            if (args == null || args.Args.Length < 2)
            {
                return;
            }

            // Resolved per call from the ServiceLocator rather than injected, so
            // ServiceLocator.Current must be set before this runs.
            var ixApiService = ServiceLocator.Current.GetInstance<IIxApiService>();
            var ixStartable = ServiceLocator.Current.GetInstance<IIxStartable>();

            // Clearing first means repeated calls do not accumulate tools.
            portalObject.Device.ExternalTools.Clear();
            // The as-cast hands the Ix tool null when the portal object does not implement
            // IIxBuildable.
            portalObject.Device.ExternalTools.Add(new IxExternalTool(portalObject as IIxBuildable, _projectPropertiesService, _userSettings, ixApiService, ixStartable));
            portalObject.Device.ExternalTools.Add(new CoDeSysExternalTool(portalObject, _projectPropertiesService, _pluginService, _coDeSysStartable));
        }
    }
}
