using TelriRa.CoDeSysDeviceTypePlugin;
using TelriRa.CoDeSysPlugin.Contract;
using System.ComponentModel.Composition;
using TelriRa.Common.Messages;
using Cinch;

namespace TelriRa.BcsToolsDeviceTypePlugin
{
    [Export(typeof(IBcsToolsPluginService))]
    internal class BcsToolsPluginService : PluginService, IBcsToolsPluginService
    {
        private readonly IMessageService _messageService;

        [ImportingConstructor]
        public BcsToolsPluginService(IMessageService messageService, IMessageBoxService messageBoxService, IBCSToolsStartable bcsToolsStartable)
            : base(messageService, messageBoxService, bcsToolsStartable)
        {
            _messageService = messageService;
        }

        public override void ProgressMessage(LogMessage logMessage)
        {
            _messageService.AddMessage("Bcs tools", logMessage.Message, logMessage.LogLevel);
        }
    }
}
