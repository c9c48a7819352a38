/*
 * A serializable alarm item holding its text, group name, data connection and comparer type as
 * strings, and its trigger value as an untyped object.
 */
using System.Runtime.Serialization;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Alarm
{
	[DataContract]
	public class AlarmItemDto : AutomationBaseDto
	{
		[DataMember]
		public string AlarmText { get; set; }

		[DataMember]
		public string GroupName { get; set; }

		[DataMember]
		public string DataConnection { get; set; }

		[DataMember]
		public object TriggerValue { get; set; }

		[DataMember]
		public string ComparerType { get; set; }

		public AlarmItemDto()
		{
		}

		/// <summary>
		/// Leaves TriggerValue and ComparerType unset.
		/// </summary>
		public AlarmItemDto(string groupName, string name, string alarmText, string dataConnection)
		{
			GroupName = groupName;
			Name = name;
			AlarmText = alarmText;
			DataConnection = dataConnection;
		}
	}
}
