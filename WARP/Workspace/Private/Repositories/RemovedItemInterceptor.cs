/*
 * Keeps related state consistent when items leave the model repository. Init subscribes to the
 * repository's CollectionChanged event. On Remove, each removed workspace device causes the
 * solutions that reference it to be removed, and its connections are queued for removal on the
 * dispatcher. Each removed connection has the objects connected to its ends flagged for rebuild
 * and is passed to the first lifecycle handler that supports its type. The non-null portal objects
 * of all removed items are then purged of associated objects, while a Reset purges everything and
 * other actions are ignored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.Workspace.Models;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;

namespace TelriRa.AutomationPortal.Workspace.Private.Repositories
{
    [Export]
    internal class RemovedItemInterceptor
    {
        [ImportingConstructor]
        public RemovedItemInterceptor(
            ILoggerFacade logger,
            IModelBaseRepository repository,
            IDispatcherFacade dispatcher,
            IConnectionsService connectionsService,
            ISolutionsService solutionsService,
            [ImportMany] IEnumerable<IConnectionLifecycleHandler> connectionLifecycleHandlers,
            IAssociatedObjectCleaner associatedObjectCleaner)
        {
            m_Logger = logger;
            m_Repository = repository;
            m_Dispatcher = dispatcher;
            m_ConnectionsService = connectionsService;
            m_SolutionsService = solutionsService;
            m_ConnectionLifecycleHandlers = connectionLifecycleHandlers;
            m_AssociatedObjectCleaner = associatedObjectCleaner;
        }

        public void Init()
        {
            m_Logger.Debug(@"Initializing removed items interceptor", @"WARP", @"Repositories");
            // Unsubscribing before subscribing means repeated Init calls still leave exactly one
            // handler attached.
            m_Repository.CollectionChanged -= Repository_CollectionChanged;
            m_Repository.CollectionChanged += Repository_CollectionChanged;
        }

        private void Repository_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    // Devices are processed before connections removed in the same event.
                    // Connections belonging to a removed device are only scheduled here, not
                    // handled directly.
                    OnItemsBeingRemoved(e.OldItems.OfType<IWorkspaceDevice>().ToArray());
                    OnItemsBeingRemoved(e.OldItems.OfType<Connection>().ToArray());
                    // Cast expects every removed item to be a ModelBase. Items whose PortalObject
                    // is null are skipped.
                    m_AssociatedObjectCleaner.Purge(e.OldItems.Cast<ModelBase>().Select(x => x.PortalObject).Where(x => x != null).ToArray());
                    return;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // A Reset carries no old items, so the cleaner is called with no arguments and
                    // purges without a list.
                    m_AssociatedObjectCleaner.Purge();
                    return;
            }
        }

        /// <summary>
        /// Only connected objects that implement IBuildable are flagged; any others are left
        /// unchanged.
        /// </summary>
        private void MarkConnectionsForRebuild(IPortalObject portalObject)
        {
            foreach (var buildable in m_ConnectionsService.GetAllConnectedObjects(portalObject).OfType<IBuildable>())
            {
                buildable.IsBuildRequired = true;
            }
        }

        private void OnItemsBeingRemoved(IEnumerable<IWorkspaceDevice> devices)
        {
            foreach (var device in devices)
            {
                OnItemBeingRemoved(device);
            }
        }

        private void OnItemBeingRemoved(IWorkspaceDevice device)
        {
            // This overload does not touch connections. It removes each parent solution object of
            // the solution parts that reference the device.
            OnConnectionBeingRemoved(device);

            // ToArray takes a snapshot, so the later deferred removals do not change a sequence
            // that is still being enumerated.
            var connectionsToDelete = m_Repository.GetOfType<Connection>().Where(c => IsDeviceInConnection(device, c)).ToArray();

            for (var i = 0; i < connectionsToDelete.Length; i++)
            {
                var connection = connectionsToDelete[i];

                // Picks the end opposite the device. For example, with source Id 5, destination Id
                // 7 and device Id 7, the source's portal object is used. When both ends are the
                // device, the destination's portal object is used.
                var portalObject = (connection.SourceConnector.Id != device.Id ? connection.SourceConnector.PortalObject : connection.DestinationConnector.PortalObject);
                MarkConnectionsForRebuild(portalObject);

                Action<Connection> remove = c =>
                {
                    m_Logger.Debug(@"Removing connection with id {0}".InvariantFormat(c.Id), @"WARP", @"Repositories");
                    m_Repository.Remove(c);
                };

                // Removal is deferred to the dispatcher, so the repository is not changed while it
                // is still raising this notification.
                m_Dispatcher.BeginInvoke(remove, connection);
            }
        }

        private void OnConnectionBeingRemoved(Connection connection)
        {
            // Both ends need a portal object; if either is missing, nothing is flagged.
            if (connection.SourceConnector.PortalObject == null || connection.DestinationConnector.PortalObject == null)
            {
                return;
            }

            MarkConnectionsForRebuild(connection.SourceConnector.PortalObject);
            MarkConnectionsForRebuild(connection.DestinationConnector.PortalObject);
        }

        private void OnConnectionBeingRemoved(IWorkspaceDevice device)
        {
            var deviceObject = device.PortalObject as IDevicePortalObject;
            if (deviceObject == null)
            {
                return;
            }

            var affectedSolutionParts = m_SolutionsService.GetReferencedSolutionParts(deviceObject);
            // Distinct ensures that a solution referenced by several parts is removed once.
            foreach (var solutionObject in affectedSolutionParts.Select(x => x.ParentSolutionObject).Distinct())
            {
                m_SolutionsService.Remove(solutionObject);
            }
        }

        private static bool IsDeviceInConnection(IWorkspaceDevice device, Connection connection)
        {
            // Matches on Id at either end, so a device counts whether it is the source or the
            // destination.
            return (connection.SourceConnector.Id == device.Id) || (connection.DestinationConnector.Id == device.Id);
        }

        private void OnItemsBeingRemoved(IEnumerable<Connection> conenctions)
        {
            foreach (var connection in conenctions)
            {
                OnItemBeingRemoved(connection);
            }
        }

        private void OnItemBeingRemoved(Connection connection)
        {
            OnConnectionBeingRemoved(connection);

            // Connections whose portal object is not an IConnectionObject get only the rebuild
            // marking done above.
            var connectionObject = connection.PortalObject as IConnectionObject;
            if (connectionObject == null)
            {
                return;
            }

            // Only the first supporting handler in enumeration order is notified; if none supports
            // the type, deletion proceeds silently.
            var handler = m_ConnectionLifecycleHandlers.FirstOrDefault(x => x.SupportsHandlingConnectionOfType(connectionObject.GetType()));
            if (handler == null)
            {
                return;
            }

            handler.OnDeleting(connectionObject);
        }

        private readonly ILoggerFacade m_Logger;
        private readonly IModelBaseRepository m_Repository;
        private readonly IDispatcherFacade m_Dispatcher;
        private readonly IConnectionsService m_ConnectionsService;
        private readonly ISolutionsService m_SolutionsService;
        /// <summary>
        /// Filled through MEF ImportMany, and its enumeration order decides which handler wins in
        /// OnItemBeingRemoved.
        /// </summary>
        private readonly IEnumerable<IConnectionLifecycleHandler> m_ConnectionLifecycleHandlers;
        private readonly IAssociatedObjectCleaner m_AssociatedObjectCleaner;
    }
}
