/*
 * A serializable alarm group that keeps its alarm items in a list. Both constructors create that
 * list, so a group built in code starts empty rather than null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Alarm
{
	[DataContract]
	public class AlarmGroupDto : AutomationBaseDto
	{
		[DataMember]
		public IList<AlarmItemDto> AlarmItems { get; private set; }

		public AlarmGroupDto()
		{
			AlarmItems = new List<AlarmItemDto>();
		}

		public AlarmGroupDto(string name) : this()
		{
			Name = name;
		}
	}
}
