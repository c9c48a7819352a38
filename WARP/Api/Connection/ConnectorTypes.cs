namespace TelriRa.AutomationPortal.Api.Connection
{
    /// <summary>
    /// The connector types that a stored connector may carry (<see cref="Connector.TypeSerialized"/> maps a stored type onto
    /// one of these names, case-insensitively): the ports' types and those that the connection rules name.
    /// </summary>
    public static class ConnectorTypes
    {
        public const string EN = "EN";
        public const string EN3 = "EN3";
        public const string EN3_OUT = "EN3_OUT";
        public const string Serial_Port = "Serial_Port";
        /// <summary>
        /// Taken from CoreConnectorTypes so both sets use the same name for the custom type. A
        /// const alias stays a compile-time constant, so it still works in switch cases and
        /// attributes.
        /// </summary>
        public const string Custom = CoreConnectorTypes.Custom;
        public const string CAN = "CAN";
        public const string Logical = "Logical";
        public const string EtherCAT = "EtherCAT";
        public const string RobotApi = "RobotApi";
        public const string OnOff = "OnOff";
        public const string Serial = "Serial";
        public const string Analog = "Analog";
        public const string AnalogDigital = "AnalogDigital";
    }
}
