/*
 * Protocol name strings for Modbus and EtherCAT.
 */
namespace TelriRa.CoDeSysDeviceTypePlugin
{
    internal static class ProtocolConstants
    {
        public const string ModbusProtocol = "Modbus";
        public const string EtherCatProtocol = "EtherCAT";
    }
}
