using TelriRa.AutomationPortal.Api.Connection;

namespace TelriRa.AutomationPortal.Workspace
{
    /// <summary>
    /// Makes the workspace's connection model between two connectors.
    /// </summary>
    public interface IConnectionModelProvider
    {
        /// <summary>
        /// Tells whether this provider can build a connection from source to destination.
        /// </summary>
        bool SupportsConnectors(IConnector source, IConnector destination);

        IConnection Provide(IConnector source, IConnector destination);
    }
}
