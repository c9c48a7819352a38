/*
 * Specializes the shared CoDeSys plugin service for this tool. All dependencies are passed to the
 * base class, and the message service is also kept here. Progress log messages are posted to the
 * message service under a fixed source label. The log level is converted to a message level by
 * ToMessageLevel.
 */
using TelriRa.CoDeSysDeviceTypePlugin;
using TelriRa.CoDeSysPlugin.Contract;
using System.ComponentModel.Composition;
using TelriRa.Common.Messages;
using Cinch;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.CommonSystemServices.IO;

namespace TelriRa.BcsToolsDeviceTypePlugin
{
    [Export(typeof(IBcsToolsPluginService))]
    internal class BcsToolsPluginService : PluginService, IBcsToolsPluginService
    {
        private readonly IMessageService _messageService;

        [ImportingConstructor]
        public BcsToolsPluginService(IMessageService messageService, IMessageBoxService messageBoxService, IBCSToolsStartable bcsToolsStartable,
            IProjectPropertiesService projectPropertiesService, IDirectoryService directoryService, ILoggerFacade loggerFacade)
            : base(messageService, messageBoxService, bcsToolsStartable, projectPropertiesService, directoryService, loggerFacade)
        {
            // Kept so that ProgressMessage can post messages directly.
            _messageService = messageService;
        }

        public override void ProgressMessage(LogMessage logMessage)
        {
            _messageService.AddMessage("Bcs tools", logMessage.Message, ToMessageLevel(logMessage.LogLevel));
        }
    }
}
