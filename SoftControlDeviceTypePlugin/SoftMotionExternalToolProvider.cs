/*
 * Provides external tools for SoftMotionDevice by forwarding to a private
 * SoftControlExternalToolProvider constructed with the same injected services. A SoftMotion portal
 * object therefore receives the same Ix and CODESYS tools under the same argument check. The inner
 * instance is created directly rather than imported, so it is separate from the exported
 * SoftControl provider.
 */
using System;
using System.ComponentModel.Composition;

using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.CoDeSysDeviceTypePlugin;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.SoftControlDeviceTypePlugin.Api;

namespace TelriRa.SoftControlDeviceTypePlugin
{
    [Export(typeof(IExternalToolProvider))]
    internal class SoftMotionExternalToolProvider : IExternalToolProvider
    {
        private readonly SoftControlExternalToolProvider _softControlExternalToolProvider;

        [ImportingConstructor]
        public SoftMotionExternalToolProvider(IProjectPropertiesService projectPropertiesService, IUserSettings userSettings, IPluginService pluginService, ICoDeSysStartable coDeSysStartable)
        {
            _softControlExternalToolProvider = new SoftControlExternalToolProvider(projectPropertiesService, userSettings, pluginService, coDeSysStartable);
        }

        public Type SupportedType
        {
            get { return typeof(SoftMotionDevice); }
        }

        public void AddExternalTools(IPortalObject portalObject, IExternalToolArgs args)
        {
            _softControlExternalToolProvider.AddExternalTools(portalObject, args);
        }
    }
}
