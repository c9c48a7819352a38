/*
 * Exported through MEF as an IScriptObjectProvider; it receives the device resource, browser and
 * message services through its importing constructor and passes them on to every WarpScriptObject
 * it creates.
 */
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Script;
using TelriRa.Common.Messages;

namespace TelriRa.AutomationPortal.AutomationSolution.Private.Script
{
    [Export(typeof(IScriptObjectProvider))]
	
    class WarpScriptObjectProvider : IScriptObjectProvider
    {
        private readonly IDeviceResourceService _deviceResourceService;
        private readonly IBrowserService _browserService;
        private readonly IMessageService _messageService;

        [ImportingConstructor]
        public WarpScriptObjectProvider(IDeviceResourceService resourceService, IBrowserService browserService, IMessageService messageService)
        {
            _deviceResourceService = resourceService;
            _browserService = browserService;
            _messageService = messageService;

        }


        /// <summary>
        /// Each call returns a new WarpScriptObject, but all of them share the same three service
        /// instances imported at construction.
        /// </summary>
        public IScriptObject Provide()
        {
            return new WarpScriptObject(_deviceResourceService, _browserService, _messageService);
        }
    }
}
