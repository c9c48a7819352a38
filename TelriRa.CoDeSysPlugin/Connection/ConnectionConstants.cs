/*
 * Fixed values for setting up connections: numeric parameter IDs for the Modbus station, the
 * Ethernet slave address and the serial COM port settings, plus a connector index, parity values,
 * and the type and ID of a programmable IO device.
 */
namespace TelriRa.CoDeSysPlugin.Connection
{
    static class ConnectionConstants
    {
        // Modbus connection related:
        public const long ModbusStationNumber = 9100;

        // Ethernet connection related:
        public const long ParameterEthernetIpAddress = 0;
        public const long ParameterEthernetSlaveIpAddress = 9102;

        // Modbus COM port connection related:
        public const int ModbusComPortConnectorIndex = 1;
        public const long ParameterModbusComPortBaudRate = 9200;
        public const long ParameterModbusComPortParity = 9202;
        public const long ParameterModbusComPortDataBits = 9203;
        public const long ParameterModbusComPortStopBits = 9204;
        public const long ParameterModbusComPort = 9206;

        /// <summary>
        /// Each parity value includes its single quotes inside the string.
        /// </summary>
        public const string ParityEven = "'EVEN'";
        public const string ParityOdd = "'ODD'";
        public const string ParityNone = "'NONE'";

        // Programmable IO Device related:
        public const int ProgrammableIODeviceType = 45111;
        public const string ProgrammableIODeviceId = "10ad 0002";
    }
}
