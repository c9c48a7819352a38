/*
 * A controller contract naming a driver and a template configuration file. ConnectionSettings is
 * typed as the base class, so either serial or Ethernet settings fit.
 */
using System.Runtime.Serialization;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Controller.DriverSettings
{
	[DataContract]
	public class ControllerDto : AutomationBaseDto
	{
		[DataMember]
		public string DriverProgId { get; set; }

		[DataMember]
		public string TemplateCfgFile { get; set; }

		[DataMember]
		public ConnectionSettings ConnectionSettings { get; set; }
	}
}
