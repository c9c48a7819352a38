/*
 * Hands out CoDeSysScriptObject instances to the scripting host. MEF builds this provider with
 * four services through its importing constructor, and each Provide call passes those same
 * services on to a new script object.
 */
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.AutomationPortal.Api.UserSettings;
using System.ComponentModel.Composition;

namespace TelriRa.CoDeSysDeviceTypePlugin.Script
{
    /// <summary>
    /// Exported under two contracts so that imports can ask for it either by its concrete type or
    /// through the provider interface.
    /// </summary>
    [Export, Export(typeof(IScriptObjectProvider))]
    public class CoDeSysScriptObjectProvider : IScriptObjectProvider
    {
        private readonly IPluginService pluginService;
        private readonly IDeviceResourceService deviceResourceService;
        private readonly IUserSettings userSettings;
        private readonly IProjectPropertiesService projectPropertiesService;

        [ImportingConstructor]
        public CoDeSysScriptObjectProvider(IPluginService pluginService, IDeviceResourceService deviceResourceService, IUserSettings userSettings,
                                           IProjectPropertiesService projectPropertiesService)
        {
            this.pluginService = pluginService;
            this.deviceResourceService = deviceResourceService;
            this.userSettings = userSettings;
            this.projectPropertiesService = projectPropertiesService;
        }

        /// <summary>
        /// Each call creates a new object, so the communication channel that a script object caches
        /// after opening a buildable solution belongs only to that object.
        /// </summary>
        public IScriptObject Provide()
        {
            return new CoDeSysScriptObject(pluginService, deviceResourceService, userSettings, projectPropertiesService);
        }
    }
}
