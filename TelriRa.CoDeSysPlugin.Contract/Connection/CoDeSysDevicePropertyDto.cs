/*
 * Property data contract that adds a numeric parameter id, a level and a protocol type to
 * PropertyDto.
 */
using System.Runtime.Serialization;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
	[DataContract]
	public class CoDeSysDevicePropertyDto : PropertyDto
	{
		[DataMember]
		public long ParameterId { get; set; }
		[DataMember]
		public Level Level { get; set; }
		[DataMember]
		public ProtocolType ProtocolType { get; set; }
	}
}
