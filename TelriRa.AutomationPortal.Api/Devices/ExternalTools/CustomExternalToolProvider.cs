/*
 * Exported factory that builds a CustomExternalTool for each description passed to Provide,
 * handing every tool the same imported process service.
 */
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.CommonSystemServices.IO;

namespace TelriRa.AutomationPortal.Api.Devices.ExternalTools
{
	[Export(typeof( ICustomExternalToolProvider ))]
	internal class CustomExternalToolProvider : ICustomExternalToolProvider
	{
		private readonly IProcessService processService;

		[ImportingConstructor]
		public CustomExternalToolProvider( IProcessService processService )
		{
			this.processService = processService;
		}

		public CustomExternalTool Provide( ICustomExternalToolDescription customExternalToolDescription )
		{
			// A new tool is created on each call and nothing is cached, so two calls with the same
			// description return two instances.
			return new CustomExternalTool( processService, customExternalToolDescription );
		}
	}
}
