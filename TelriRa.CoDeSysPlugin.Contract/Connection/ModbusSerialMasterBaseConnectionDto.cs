/*
 * Abstract contract adding serial-line settings to Modbus masters: baud rate, port number, parity,
 * data bits and stop bits. StopBits is a short here, not the System.IO.Ports enum.
 */
using System.IO.Ports;
using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
	[DataContract]
	public abstract class ModbusSerialMasterBaseConnectionDto: ModbusMasterConnectionDto
	{
		[DataMember]
		public int BaudRate { get; set; }
		[DataMember]
		public int Port { get; set; }
		[DataMember]
		public Parity Parity { get; set; }
		[DataMember]
		public short DataBits { get; set; }
		[DataMember]
		public short StopBits { get; set; }
	}
}
