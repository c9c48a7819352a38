/*
 * Finds one connection object between two connectors by asking the imported lifecycle handlers
 * whether they support a pair of connector types. CreatePossibleConnection builds candidate pairs
 * from the two given connectors and from the enabled communication ports of their portal objects.
 * GetConnectionObjectForConnectionPair turns each pair into a result from the first handler that
 * supports it. The first non-null result wins.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Workspace.Private.Services
{
    [Export(typeof (IPossibleConnectionCreator))]
    internal class PossibleConnectionCreator : IPossibleConnectionCreator
    {
        /// <summary>
        /// Handlers are consulted in the order the imported sequence yields them, so that order
        /// decides which handler wins when several support the same type pair.
        /// </summary>
        private readonly IEnumerable<IConnectionLifecycleHandler> m_ConnectionHandlers;

        [ImportingConstructor]
        private PossibleConnectionCreator([ImportMany] IEnumerable<IConnectionLifecycleHandler> connectionHandlers)
        {
            m_ConnectionHandlers = connectionHandlers;
        }

        /// <summary>
        /// Runs three stages, each stopping at its first non-null connection: first the source
        /// connector against each destination port, then each source port against the destination
        /// connector, then every pair of ports with source ports outermost. With source ports A,B
        /// and destination ports X,Y the tries are (source,X), (source,Y), (A,destination),
        /// (B,destination), (A,X), (A,Y), (B,X), (B,Y). Returns null when no pair produces a
        /// connection.
        /// </summary>
        public IConnectionObject CreatePossibleConnection(IConnector source, IConnector destination)
        {
            // These queries are deferred, so each stage reads the ports again and builds new
            // Connector instances rather than reusing earlier ones.
            IEnumerable<IConnector> sourceConnectionPoints = GetConnectionPoints(source.PortalObject);
            IEnumerable<IConnector> destinationConnectionPoints = GetConnectionPoints(destination.PortalObject);

            return
                destinationConnectionPoints
                    .Select(destinationPoint => GetConnectionObjectForConnectionPair(source, destinationPoint))
                    .FirstOrDefault(_ => _ != null) ??
                sourceConnectionPoints
                    .Select(sourcePoint => GetConnectionObjectForConnectionPair(sourcePoint, destination))
                    .FirstOrDefault(_ => _ != null) ??
                sourceConnectionPoints
                    .SelectMany(_ => destinationConnectionPoints, (sourcePoint, destinationPoint) => GetConnectionObjectForConnectionPair(sourcePoint, destinationPoint))
                    .FirstOrDefault(_ => _ != null);
        }

        private IConnectionObject GetConnectionObjectForConnectionPair(IConnector source, IConnector destination)
        {
            // Only the first handler that supports the type pair is asked. If its Create returns
            // null, the pair gives null and the search moves on to the next pair without trying
            // other handlers.
            var connectionHandler = m_ConnectionHandlers.FirstOrDefault(_ => _.SupportsCreatingConnectionBetween(source.Type, destination.Type));
            if (connectionHandler == null)
                return null;

            return connectionHandler.Create(source, destination);
        }

        private IEnumerable<IConnector> GetConnectionPoints(IPortalObject portalObject)
        {
            // A portal object that is not connectable contributes no ports, so the stages that use
            // its ports are empty.
            var connectablePortalObject = portalObject as IConnectablePortalObject;
            if (connectablePortalObject == null)
                return Enumerable.Empty<IConnector>();

            // Disabled ports are left out of every stage.
            return connectablePortalObject.CommunicationPorts
                .Where(connectionPort => connectionPort.Enabled)
                .Select(port => CreateConnectionPoint(portalObject, port));
        }

        private IConnector CreateConnectionPoint(IPortalObject portalObject, ICommunicationPort commPort)
        {
            return new Connector
                {
                    PortalObject = portalObject,
                    Name = commPort.PortName,
                    Type = commPort.ConnectorType
                };
        }
    }
}
