/*
 * Data contract for one named init parameter, placed by offset and bit size, with its default
 * value held as text.
 */
using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
	[DataContract]
	public class CoDeSysDeviceBfiInitParameterDto : PropertyDto
	{
		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public int Offset { get; set; }

		[DataMember]
		public int BitSize { get; set; }

		[DataMember]
		public string DefaultValue { get; set; }
	}
}
