namespace TelriRa.AutomationPortal.Api.Connection
{
    /// <summary>
    /// A rule that a new connection between two connectors must pass.
    /// </summary>
    public interface IConnectionRule
    {
        bool IsConnectionValid(IConnector source, IConnector destination);

        /// <summary>
        /// Message to show when IsConnectionValid rejects the same pair.
        /// </summary>
        string GetErrorMessage(IConnector source, IConnector destination);
    }
}
