/*
 * Creates script objects for the HMI device. MEF exports this provider under its own type and
 * under IScriptObjectProvider, and the container injects the six services it holds. Every call to
 * Provide builds a new IxScriptObject and hands it the same service instances, so script objects
 * share those services but get no other state from the provider.
 */
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.Common.Messages;
using TelriRa.IxDeviceTypePlugin.Api;

namespace TelriRa.IxDeviceTypePlugin.Script
{
    /// <summary>
    /// Provider for IxScriptObject, that allows communication with the HMI Device
    /// </summary>
    [Export]
    [Export(typeof(IScriptObjectProvider))]
    public class IxScriptObjectProvider : IScriptObjectProvider
    {
        /// <summary>
        /// These references are kept only so that every new script object can be given them.
        /// </summary>
        private readonly ILoggerFacade _loggerFacade;
        private readonly IIxApiService _ixApiService;
        private readonly IDeviceResourceService _deviceResourceService;
        private readonly IMessageService _messageService;
        private readonly IUserSettings _userSettings;
        private readonly IProjectPropertiesService _projectPropertiesService;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="loggerFacade">Logger.</param>
        /// <param name="ixApiService">Api service.</param>
        /// <param name="deviceResourceService">Device resource service.</param>
        /// <param name="messageService">Service to provide message dialogs.</param>
        /// <param name="userSettings">User settings service.</param>
        /// <param name="projectPropertiesService">Project properties service.</param>
        [ImportingConstructor]
        public IxScriptObjectProvider(ILoggerFacade loggerFacade, IIxApiService ixApiService, IDeviceResourceService deviceResourceService, IMessageService messageService, IUserSettings userSettings, IProjectPropertiesService projectPropertiesService)
        {
            // The arguments are stored without null checks, so a missing service only surfaces
            // once an IxScriptObject uses it.
            _loggerFacade = loggerFacade;
            _projectPropertiesService = projectPropertiesService;
            _userSettings = userSettings;
            _deviceResourceService = deviceResourceService;
            _messageService = messageService;
            _ixApiService = ixApiService;
        }

        /// <inheritdoc />
        public IScriptObject Provide() => new IxScriptObject(_ixApiService, _loggerFacade, _deviceResourceService, _messageService, _userSettings, _projectPropertiesService);
    }
}
