/*
 * Serial Modbus master connection, with no members beyond its base.
 */
using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
	[DataContract]
	public class ModbusSerialMasterConnectionDto : ModbusSerialMasterBaseConnectionDto
	{
	}
}
