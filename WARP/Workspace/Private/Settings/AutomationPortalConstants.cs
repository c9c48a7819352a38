namespace TelriRa.AutomationPortal.Workspace.Private.Settings
{
    /// <summary>
    /// Connector types (<c>IConnector.Type</c>, <c>ICommunicationPort.ConnectorType</c>) that the portal itself connects.
    /// </summary>
    internal static class AutomationPortalConstants
    {
        /// <summary>
        /// Compared with == (ordinal, case-sensitive). ConnectionViewModel.Type prefers a
        /// destination of either Ethernet type over the source type.
        /// </summary>
        public const string EthernetConnectorType = "EN";
        public const string EtherCatConnectorType = "EN3";
        public const string SerialConnectorType = "Serial_Port";
        public const string CanConnectorType = "CAN";
        public const string LogicalConnectorType = "Logical";
    }
}
