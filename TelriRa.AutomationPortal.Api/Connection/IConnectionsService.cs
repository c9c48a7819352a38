/*
 * Queries the connections between portal objects. They give the objects reachable from a device,
 * optionally limited to one protocol and port type, as a set so each object appears once. They
 * also give the connection objects of one or many objects, a device's master, and the protocol
 * used towards an IO node.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;

namespace TelriRa.AutomationPortal.Api.Connection
{
    /// <summary>
    /// Walks the connection graph of the project's portal objects.
    /// </summary>
    public interface IConnectionsService
    {
        ISet<IPortalObject> GetAllConnectedObjects(IPortalObject connectableDevice);

        ISet<IPortalObject> GetAllConnectedObjects(IPortalObject connectableDevice, string protocolName, string portTypeName);

        List<IConnectionObject> GetObjectConnections(IPortalObject portalObject);

        List<IConnectionObject> GetObjectConnections(IEnumerable<IPortalObject> connectedObjects);

        IPortalObject GetConnectedMaster(IPortalObject connectableDevice);

        IProtocol GetConnectionProtocol(IPortalObject connectableDevice, IIONode connectedIoNode);

        bool IsMaster(IDevicePortalObject portalObject);
    }
}
