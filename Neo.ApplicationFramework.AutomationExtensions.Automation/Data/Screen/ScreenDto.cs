/*
 * A screen contract with a file path, and a result subclass that adds ActualName and a Succeeded
 * flag.
 */
using System.Runtime.Serialization;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Screen
{
	[DataContract]
	public class ScreenDto : AutomationBaseDto
	{
		[DataMember]
		public string FilePath { get; set; }
	}

	public class ScreenResultDto : ScreenDto
	{
		public string ActualName { get; set; }
		public bool Succeeded { get; set; }
	}
}
