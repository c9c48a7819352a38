/*
 * Answers questions about which portal objects are linked through the connection objects held in
 * the repository. Each query reads the current connections from the repository. It then either
 * filters them by endpoint id, or walks them recursively from a start object and gathers every
 * reachable object into a set that already holds that start object. The filtered walk keeps only
 * connections where both ends use an enabled port of the requested type that carries the named
 * protocol. The master and protocol lookups build on these results, and the protocol lookup hands
 * the matched endpoints to the negotiator.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Repository;
using System.Linq;



namespace TelriRa.AutomationPortal.Api.Connection
{
    /// <summary>
    /// Shared creation policy makes the MEF container hand out one instance of this service to
    /// every importer.
    /// </summary>
    [Export(typeof(IConnectionsService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ConnectionsService : IConnectionsService
    {
        private readonly IRepository<IPortalObject> _portalObjectRepository;
        private readonly IProtocolNegotiator _protocolNegotiator;

        [ImportingConstructor]
        public ConnectionsService(IRepository<IPortalObject> portalObjectRepository, IProtocolNegotiator protocolNegotiator)
        {
            _portalObjectRepository = portalObjectRepository;
            _protocolNegotiator = protocolNegotiator;
        }

        public ISet<IPortalObject> GetAllConnectedObjects(IPortalObject connectableDevice)
        {
            // The connections are read once and passed down as a list, so the whole recursive walk
            // works from one snapshot.
            var connections = _portalObjectRepository.GetOfType<IConnectionObject>().ToList();
            ISet<IPortalObject> resultSet = new HashSet<IPortalObject>();
            // The start object goes in first so the walk never adds it again, and it is returned
            // even when nothing is connected.
            resultSet.Add(connectableDevice);
            AddConnectedObjects(connectableDevice, resultSet, connections);
            return resultSet;
        }

        public List<IConnectionObject> GetObjectConnections(IPortalObject portalObject)
        {
            return GetObjectConnections(new HashSet<IPortalObject>() { portalObject });
        }

        public List<IConnectionObject> GetObjectConnections(IEnumerable<IPortalObject> connectedObjects)
        {
            var connections = _portalObjectRepository.GetOfType<IConnectionObject>().ToList();
            var connectedObjectsIds = connectedObjects.Select(obj => obj.Id).ToList();
            return connections.Where(connection => connectedObjectsIds.Contains(connection.First.Id) || connectedObjectsIds.Contains(connection.Second.Id)).Distinct().ToList();
        }

        public ISet<IPortalObject> GetAllConnectedObjects(IPortalObject connectableDevice, string protocolName, string portTypeName)
        {
            ISet<IPortalObject> resultSet = new HashSet<IPortalObject>();
            resultSet.Add(connectableDevice);
            // Every endpoint is cast to IDevicePortalObject in the match check, so a connection to
            // a non-device object throws InvalidCastException here.
            var connections = _portalObjectRepository.GetOfType<IConnectionObject>().Where(connection => MatchesProtocolAndPortType(connection.First, protocolName, portTypeName) && MatchesProtocolAndPortType(connection.Second, protocolName, portTypeName)).ToList();
            AddConnectedObjects(connectableDevice, resultSet, connections);
            return resultSet;
        }
        
        public IPortalObject GetConnectedMaster(IPortalObject connectableDevice)
        {
            // The set includes the start object, so it can be the one returned, and the result is
            // null when no reachable object is a master. The method group binds to the private
            // IPortalObject overload.
            return GetAllConnectedObjects(connectableDevice).FirstOrDefault(IsMaster);
        }

        public IProtocol GetConnectionProtocol(IPortalObject connectableDevice, IIONode connectedIoNode)
        {
            // Interfaces cannot overload ==, so these are reference comparisons, checked in both
            // directions, and only the first matching connection is used.
            var connection = _portalObjectRepository.GetOfType<IConnectionObject>()
                .FirstOrDefault(conn => conn.First.PortalObject == connectableDevice && conn.Second.PortalObject == connectedIoNode ||
                                        conn.First.PortalObject == connectedIoNode && conn.Second.PortalObject == connectableDevice);

            // With no connection this returns null without calling the negotiator.
            return connection == null ? null : _protocolNegotiator.GetProtocol(connection.First, connection.Second, null);
        }
        
        private static bool MatchesProtocolAndPortType(IConnectedObject connectedObject, string protocolName, string portTypeName)
        {
            var device = (IDevicePortalObject)connectedObject.PortalObject;
            // Ethernet ports are searched before serial ports, and the first enabled port whose
            // name equals the endpoint's port name is taken.
            var port = device.EthernetPorts.Cast<CommunicationPort>().Concat(device.SerialPorts).FirstOrDefault(p => p.Enabled && p.PortName == connectedObject.PortName);
            if (port == null)
                return false;

            // The runtime class name is compared, so portTypeName must be a name such as
            // "EthernetPort" or "SerialPort".
            if (port.GetType().Name != portTypeName)
                return false;

            return port.Protocols.Any(p => p.Name == protocolName);
        }

        /// <summary>
        /// Depth-first walk in which the set doubles as the visited marker. Example with
        /// connections A–B and B–C, starting from A: B is added and visited, then from B, C is
        /// added, so the result is {A, B, C}. Connections are chosen by portal object Id, but
        /// membership uses the set's own equality.
        /// </summary>
        private static void AddConnectedObjects(IPortalObject portalObject, ISet<IPortalObject> connectedObjects, List<IConnectionObject> connections)
        {
            foreach (var connection in connections.Where(conn => conn.First.PortalObject.Id == portalObject.Id || conn.Second.PortalObject.Id == portalObject.Id))
            {
                var objects = new[] { connection.First.PortalObject, connection.Second.PortalObject };

                for (var i = 0; i < objects.Length; ++i)
                {
                    var connectedObject = objects[i];

                    if (connectedObjects.Contains(connectedObject))
                        continue;

                    connectedObjects.Add(connectedObject);
                    AddConnectedObjects(connectedObject, connectedObjects, connections);
                }
            }
        }
        /// <summary>
        /// A device counts as master if any Ethernet or serial port has a protocol in master mode;
        /// a null port list is skipped.
        /// </summary>
        public bool IsMaster(IDevicePortalObject portalObject)
        {
            if (portalObject.EthernetPorts != null && portalObject.EthernetPorts.Any(d => d.Protocols.Any(p => p.MasterSlaveMode == MasterSlaveMode.Master)))
                return true;
          
            if (portalObject.SerialPorts != null && portalObject.SerialPorts.Any(d => d.Protocols.Any(p => p.MasterSlaveMode == MasterSlaveMode.Master)))
                return true;

            return false;
        }
        
        private bool IsMaster(IPortalObject portalObject)
        {
            return IsMaster((IDevicePortalObject)portalObject);
        }
    }
}
