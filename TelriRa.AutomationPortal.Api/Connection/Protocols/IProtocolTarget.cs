namespace TelriRa.AutomationPortal.Api.Connection.Protocols
{
    /// <summary>
    /// A target (such as an HMI driver) that a protocol can be set up for.
    /// </summary>
    public interface IProtocolTarget
    {
    }
}
