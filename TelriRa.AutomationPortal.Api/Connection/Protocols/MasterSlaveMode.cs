/*
 * The side a port takes in a negotiated master-slave protocol.
 */
namespace TelriRa.AutomationPortal.Api.Connection.Protocols
{
    public enum MasterSlaveMode
    {
        Master,
        Slave
    }
}
