/*
 * A serializable log entry that pairs message text with a LogLevel value.
 */
using System.Runtime.Serialization;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation
{
	[DataContract]
	public class LogMessage
	{
		[DataMember]
		public string Message { get; set; }

		[DataMember]
		public LogLevel LogLevel { get; set; }
	}
}
