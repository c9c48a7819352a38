/*
 * Creates Connection models between two connectors. It is exported through MEF as an
 * IConnectionModelProvider.
 */
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using System.ComponentModel.Composition;

namespace TelriRa.AutomationPortal.Workspace.Private.Providers.TelriRa.AutomationPortal.Api.Workspace.Controls.Models
{
    [Export(typeof(IConnectionModelProvider))]
    public class ConnectionModelProvider : IConnectionModelProvider
    {
        /// <summary>
        /// Only the source is checked, so any destination type is accepted here.
        /// </summary>
        public bool SupportsConnectors(IConnector source, IConnector destination)
        {
            return source is Connector;
        }

        public IConnection Provide(IConnector source, IConnector destination)
        {
            // A cast with "as" yields null for a connector that is not a Connector, and that null
            // is passed straight to the Connection constructor.
            var sourceConnector = source as Connector;
            var destinationConnector = destination as Connector;
            return new Connection(sourceConnector, destinationConnector);
        }
    }
}
