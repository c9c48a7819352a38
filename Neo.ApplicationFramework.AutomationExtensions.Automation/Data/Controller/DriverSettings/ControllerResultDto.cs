/*
 * A result contract that inherits every controller member and adds an ActualName and a
 * ControllerResult value.
 */
using System.Runtime.Serialization;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Controller.DriverSettings
{
	[DataContract]
	public class ControllerResultDto : ControllerDto
	{
		[DataMember]
		public string ActualName { get; set; }

		[DataMember]
		public ControllerResult Result { get; set; }
	}
}
