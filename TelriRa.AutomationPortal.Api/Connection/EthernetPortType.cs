namespace TelriRa.AutomationPortal.Api.Connection
{
    /// <summary>
    /// The role of an Ethernet port, as device files name it.
    /// </summary>
    public enum EthernetPortType
    {
        /// <summary>
        /// Unset is the zero value, so it equals default(EthernetPortType).
        /// </summary>
        Unset,
        Default,
        Standard,
        Single,
        Master,
        Slave,
        EtherCAT,
        EtherCATIn,
        EtherCATOut,
        ModbusTCP,
        MQTT,
        WAN,
        LanWan,
        RedundancyPort,
        ConfigurationPort,
        Forced,
        IpSuiteClient,
        EnetTcpUdp,
        ESB_Device
    }
}
