/*
 * Exposes a few host services to scripts as a MEF-exported script object named "warp". Each member
 * forwards to a service supplied by the importing constructor: the devices resource path, opening
 * a URI in the internal browser, and posting a warning message.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.Common.Messages;

namespace TelriRa.AutomationPortal.Script
{
	[Export(typeof(IScriptObject))]
	public class WarpScriptObject : ScriptObject
	{
		readonly IDeviceResourceService  _deviceResourceService;
		readonly IBrowserService         _browserService;
		readonly IMessageService         _messageService;

		[ImportingConstructor]
		public WarpScriptObject(IDeviceResourceService deviceResourceService, IBrowserService browserService, IMessageService messageService)
		{
			_deviceResourceService = deviceResourceService;
			Name                   = "warp";
			_messageService        = messageService;
			_browserService        = browserService;
		}

		public string DevicesPath
		{
			get { return _deviceResourceService.ResourcePath; }
		}

		public void OpenBrowser(string uri)
		{
			// The string must be an absolute URI, because new Uri throws on null or malformed
			// input before the browser service is reached.
			_browserService.OpenInternal(new Uri(uri));
		}

		public void AddWarning(string message)
		{
        	_messageService.AddMessage(message, LogLevel.Warning);
		}
	}
}
