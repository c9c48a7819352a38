using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using System.Linq;

namespace TelriRa.AutomationPortal.IOs
{
    /// <summary>
    /// Provides IO nodes, variable devices and available IO pins.
    /// </summary>
    [Export(typeof(IIOService))]
    internal class IOService : IIOService
    {
        #region Private Members

        private readonly IConnectionsService connectionsService;
        private readonly INearestNeighbourService nearestNeighbourService;
        private readonly IAvailableIOPinCache availableIOPinCache;


        #endregion

        #region CTor.

        /// <summary>
        /// Creates the IOService.
        /// </summary>
        [ImportingConstructor]
        public IOService(IConnectionsService connectionsService, INearestNeighbourService nearestNeighbourService, IAvailableIOPinCache availableIOPinCache)
        {
            this.connectionsService = connectionsService;
            this.nearestNeighbourService = nearestNeighbourService;
            this.availableIOPinCache = availableIOPinCache;
        }

        #endregion

        #region Public

        /// <summary>
        /// Gets all IONodes connected to <see cref="portalObject"/> either directly or indirectly.
        /// </summary>
        /// <param name="portalObject">An object in the portal</param>
        /// <returns>All IONodes connected to <see cref="portalObject"/></returns>
        public IEnumerable<IIONode> GetConnectedIONodes(IPortalObject portalObject)
        {
            if (portalObject == null)
                return Enumerable.Empty<IIONode>();

            // Non-node objects walk all their connections. An IO node uses the nearest-neighbour
            // lookup instead.
            if (!(portalObject is IIONode))
            {
                return connectionsService.GetAllConnectedObjects(portalObject).OfType<IIONode>();
            }
            return nearestNeighbourService.OfType<IIONode>(portalObject);
        }

        #region Get Variable Device

        /// <summary>
        /// Gets the <see cref="IPortalObject"/> connected to Variable Device.
        /// </summary>
        /// <param name="portalObject">The portal object to do the lookup from.</param>
        /// <returns>Closest variable device connected to the <see cref="portalObject"/>.</returns>
        public IPortalObject GetConnectedVariableDevice(IPortalObject portalObject)
        {
            if (portalObject == null)
                return null;
            // Returns the first connected IHasVariables. Returns null when there is none or when
            // it is not an IPortalObject.
            return connectionsService.GetAllConnectedObjects(portalObject).OfType<IHasVariables>().FirstOrDefault() as IPortalObject;
        }

        /// <summary>
        /// Gets all connected Variable Devices connected to the <see cref="portalObject"/>.
        /// </summary>
        /// <param name="portalObject">The portal object to do the lookup from.</param>
        /// <returns>Collection of all connected variable devices.</returns>
        public IEnumerable<IHasVariables> GetConnectedVariableDevices(IPortalObject portalObject)
        {
            // Unlike the other lookups, a null object gives null here rather than an empty
            // sequence, so callers must check for null.
            if (portalObject != null)
                return connectionsService.GetAllConnectedObjects(portalObject).OfType<IHasVariables>();
            else
                return null;
        }
        #endregion
        #endregion

        #region Available IO Pins

        /// <summary>
        /// Gets all available <see cref="IIOPin"/>s for the portalObject. returns empty array if none is found.
        /// </summary>
        /// <param name="portalObject">The portal object to lookup <see cref="IIOPin"/>s on.</param>
        /// <returns>A collection with  available <see cref="IIOPin"/>s.</returns>
        public IEnumerable<IIOPin> GetAvailableIOs(IPortalObject portalObject)
        {
            if (portalObject == null)
                return Enumerable.Empty<IIOPin>();
            // Presence, not content, decides a hit. An empty result is cached too and is not
            // recomputed until the cache is cleared.
            if (availableIOPinCache.Contains(portalObject))
                return availableIOPinCache.GetIOPins(portalObject);
            // Materialising runs the lazy connection walk once. The cached value and the returned
            // value are then the same array.
            IEnumerable<IIOPin> availableIOs = GetAvailableIOsInternal(portalObject).ToArray();
            availableIOPinCache.SetIOPins(portalObject, availableIOs);
            return availableIOs;
        }

        #endregion

        #region Protected

        private IEnumerable<IIOPin> GetAvailableIOsInternal(IPortalObject portalObject)
        {
            if (portalObject is IIONode)
            {
                var inode = portalObject as IIONode;
                if (inode != null)
                {
                    // A node queried directly always uses the fixed protocol name "eO".
                    foreach (var availableIoPin in GetAvailableIOs(inode, "eO"))
                    {
                        yield return availableIoPin;
                    }
                }
            }
            else
            {
                foreach (var ioNode in GetConnectedIONodes(portalObject))
                {
                    // When no protocol is found between the object and the node, this falls back
                    // to the same "eO" name used for nodes.
                    string connectionName = connectionsService.GetConnectionProtocol(portalObject, ioNode)?.Name ?? "eO";
                    foreach (var availableIoPin in GetAvailableIOs(ioNode, connectionName))
                    {
                        yield return availableIoPin;
                    }
                }
            }
        }

        private static IEnumerable<IIOPin> GetAvailableIOs(IIONode node, string connectionProtocolName)
        {
            // Pins come from every slot, filtered by protocol name, in slot order.
            return node.Slots.SelectMany(s => s.GetPins(connectionProtocolName));
        }
        #endregion
    }
}
