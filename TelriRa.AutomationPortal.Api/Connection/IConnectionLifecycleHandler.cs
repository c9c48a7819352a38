/*
 * Plug-in contract for connections. A handler reports which connector-type pairs it can join and
 * which connection types it manages, creates the connection object, and has hooks for creation,
 * loading and deletion.
 */
using System;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Api.Connection
{
    public interface IConnectionLifecycleHandler
    {
        IConnectionObject Create(IConnector source, IConnector destination);

        bool SupportsCreatingConnectionBetween(string sourceConnectorType, string destinationConnectorType);

        bool SupportsHandlingConnectionOfType(Type connectionType);

        Task<bool> OnCreatedAsync(IConnectionObject connection);

        void OnLoading(IConnectionObject connection);

        void OnDeleting(IConnectionObject connection);
    }
}
