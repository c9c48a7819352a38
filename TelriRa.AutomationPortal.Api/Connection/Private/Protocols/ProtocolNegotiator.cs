/*
 * Negotiates which protocol a connection between two portal objects can use. On each side it finds
 * the single enabled communication port with the given name and reads its protocols. It then takes
 * the first source/destination pair that has the same name, has one side Master and the other
 * Slave, and passes the target-type filter. From that pair it builds a fresh Protocol. If there is
 * no such pair, or either port is missing or disabled, the result is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Api.Connection.Private.Protocols
{
    /// <inheritdoc cref="IProtocolNegotiator"/>
    [Export(typeof(IProtocolNegotiator))]
    internal class ProtocolNegotiator : IProtocolNegotiator
    {
        #region IProtocolNegotiator Members

        /// <inheritdoc cref="IProtocolNegotiator.GetProtocol"/>
        public IProtocol GetProtocol(IConnectedObject source, IConnectedObject destination, IEnumerable<Type> supportedProtocolTargets = null)
        {
            // A missing end of the connection gives a null result rather than an exception.
            if (source == null || destination == null)
            {
                return null;
            }

            // The direct casts throw InvalidCastException if either PortalObject does not
            // implement IConnectablePortalObject.
            return GetProtocol(source.PortName,
                               (IConnectablePortalObject)source.PortalObject,
                               destination.PortName,
                               (IConnectablePortalObject)destination.PortalObject,
                               supportedProtocolTargets);
        }

        /// <inheritdoc cref="IProtocolNegotiator.GetProtocol(string,TelriRa.AutomationPortal.Api.Data.IConnectablePortalObject,string,TelriRa.AutomationPortal.Api.Data.IConnectablePortalObject,System.Collections.Generic.IEnumerable{Type})"/>
        public IProtocol GetProtocol(string sourcePortName, IConnectablePortalObject sourcePortalObject, string destinationPortName, IConnectablePortalObject destinationPortalObject, IEnumerable<Type> supportedProtocolTargets = null)
        {
            // A port name that is empty or only whitespace counts as missing, like a null object.
            if (sourcePortalObject == null
                || destinationPortalObject == null
                || string.IsNullOrWhiteSpace(sourcePortName)
                || string.IsNullOrWhiteSpace(destinationPortName))
            {
                return null;
            }

            // Both lists are materialised so that the inner loop can scan the destination
            // protocols again for each source protocol.
            var sourceProtocols = GetProtocols(sourcePortalObject, sourcePortName).ToArray();
            var destinationProtocols = GetProtocols(destinationPortalObject, destinationPortName).ToArray();

            // Loops through all the source protocols
            for (var i = 0; i < sourceProtocols.Length; i++)
            {
                var currentSourceProtocol = sourceProtocols[i];

                // Loops through all the destinations's protocols
                for (var j = 0; j < destinationProtocols.Length; j++)
                {
                    // Source order decides the winner: with source [A Master, B Slave] and
                    // destination [B Master, A Slave], A is returned because i=0, j=1 matches
                    // before B is tried. The result takes its mode from the source, its targets
                    // from the destination (only those that are ProtocolTarget instances), and a
                    // new list holding the source's CoDeSys infos.
                    var currentDestinationProtocol = destinationProtocols[j];

                    // If they are using the same protocol
                    if (currentSourceProtocol.Name == currentDestinationProtocol.Name
                        && CanConnectCommunicationModes(currentSourceProtocol, currentDestinationProtocol)
                        && Connect(supportedProtocolTargets, currentDestinationProtocol))
                    {
                        // This protocol doesn't have to be the exact same instance, so let's create a new instance with the relevant information.
                        return new Protocol
                        {
                            MasterSlaveMode = currentSourceProtocol.MasterSlaveMode,
                            Name = currentSourceProtocol.Name,
                            ProtocolTargets = destinationProtocols[j].ProtocolTargets.OfType<ProtocolTarget>().ToList(),
                            CoDeSysDeviceInfos = new List<CoDeSysDeviceInfo>(currentSourceProtocol.CoDeSysDeviceInfos)
                        };
                    }
                }
            }
            // Reached when no pair passes all three checks, including when either side has no
            // protocols at all.
            return null;
        }
        #endregion

        #region Methods
        #region GetProtocols
        /// <summary>
        /// SingleOrDefault throws InvalidOperationException if two enabled ports share the name. If
        /// none matches, the null is replaced by an empty sequence.
        /// </summary>
        private static IEnumerable<IProtocol> GetProtocols(IConnectablePortalObject connectablePortalObject, string portName)
        {
            return (IEnumerable<IProtocol>)connectablePortalObject.CommunicationPorts.OfType<CommunicationPort>().SingleOrDefault(IsMatchingPort)?.Protocols
                   ?? Enumerable.Empty<IProtocol>();

            // Local function
            bool IsMatchingPort(CommunicationPort c) => c.Enabled && c.PortName == portName;
        }
        #endregion

        #region CanConnectCommunicationModes
        /// <summary>
        /// Only a Master/Slave pairing, in either order, passes; Master/Master, Slave/Slave or any
        /// other mode value fails.
        /// </summary>
        private static bool CanConnectCommunicationModes(IProtocol first, IProtocol second)
        {
            // If one of the protocols is a master and the other the slave
            if (first.MasterSlaveMode == MasterSlaveMode.Slave && second.MasterSlaveMode == MasterSlaveMode.Master
                || first.MasterSlaveMode == MasterSlaveMode.Master && second.MasterSlaveMode == MasterSlaveMode.Slave)
            {
                // They are compatible.
                return true;
            }

            return false;
        }
        #endregion

        #region Connect

        /// <summary>
        /// A null filter means no restriction and returns true, while an empty filter returns
        /// false. Otherwise one destination target must be an instance of any listed type,
        /// subclasses included, so typeof(ProtocolTarget) accepts an HmiProtocolTarget.
        /// </summary>
        private static bool Connect(IEnumerable<Type> supportedProtocolTargets, IProtocol protocol)
        {
            if (supportedProtocolTargets == null)
            {
                return true; 
            }

            foreach (var currentSupportedProtocolTarget in supportedProtocolTargets)
            {
                foreach (var currentTarget in protocol.ProtocolTargets)
                {
                    if (currentSupportedProtocolTarget.IsInstanceOfType(currentTarget))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
        #endregion
    }
}
