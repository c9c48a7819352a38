/*
 * Assigns and checks station numbers on the serial ports that share a port of a master device.
 * GetConnectedSerialPorts groups the master's connections by the port name on the master's end and
 * collects the matching serial ports of the devices on the far ends. SetValidStationNumber uses
 * that grouping to give a newly connected port the lowest free number when its number clashes.
 * AreStationNumbersValid uses the same grouping to report duplicate numbers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Builder
{
    /// <summary>
    /// MEF exports this as IStationNumberValidator and fills the connections service through the
    /// importing constructor.
    /// </summary>
    [Export(typeof(IStationNumberValidator))]
    internal sealed class StationNumberValidator : IStationNumberValidator
    {
        private readonly IConnectionsService _connectionsService;

        [ImportingConstructor]
        public StationNumberValidator(IConnectionsService connectionsService)
        {
            _connectionsService = connectionsService;
        }

        public void SetValidStationNumber(IConnectionObject addedConnection)
        {
            // When the master is null, GetConnectedSerialPorts returns an empty map, so the method
            // exits at the port lookup below.
            var masterObject = _connectionsService.GetConnectedMaster(addedConnection.First.PortalObject) as IDevicePortalObject;
            var newConnection = GetNewObject(addedConnection, masterObject);
            var connectedObject = newConnection?.PortalObject as IDevicePortalObject;
            if (connectedObject is null)
            {
                return;
            }
            var serialPorts = GetConnectedSerialPorts(masterObject);
            var portId = GetOpposingPort(addedConnection, masterObject).PortName;
            // A master port whose far ends carry no matching device serial port has no entry, so
            // there is nothing to compare against.
            if (!serialPorts.ContainsKey(portId))
            {
                return;
            }
            // First throws if the device has no serial port named like its end of the connection.
            var checkedPort = connectedObject.SerialPorts.First(p => p.PortName == newConnection.PortName);
            var stationNumber = GetValidStationNumber(serialPorts[portId], checkedPort);
            if (stationNumber == -1)
            {
                return;
            }
            checkedPort.StationNumber = stationNumber.ToString();
        }

        public bool AreStationNumbersValid(IPortalObject buildable)
        {
            if(buildable is null  || !(buildable is IDevicePortalObject baseObject))
            {
                return true;
            }

            var masterObject = _connectionsService.GetConnectedMaster(baseObject);
            var serialPorts = GetConnectedSerialPorts(masterObject);
            // Each master port is checked on its own, and ports carrying the excluded marker value
            // are skipped; for example, numbers "1", "2", "1" on one port give false.
            return serialPorts.All(connection => connection.Value.Where(p => p.StationNumber != "<unreadable>")
                .GroupBy(c => c.StationNumber)
                .All(g => g.Count() < 2));
        }

        /// <summary>
        /// Returns the end that lies on the given object; when neither end does, for example with a
        /// null object, it returns Second.
        /// </summary>
        private static IConnectedObject? GetOpposingPort(IConnectionObject addedConnection,
            IPortalObject? secondObject)
        {
            return addedConnection.First.PortalObject != secondObject
                ? addedConnection.Second
                : addedConnection.First;
        }

        /// <summary>
        /// Returns the end away from the given object, so it always picks the end opposite to
        /// GetOpposingPort.
        /// </summary>
        private static IConnectedObject? GetNewObject(IConnectionObject addedConnection,
            IPortalObject? secondObject)
        {
            return addedConnection.First.PortalObject != secondObject
                ? addedConnection.First
                : addedConnection.Second;
        }

        private Dictionary<string, List<SerialPort>> GetConnectedSerialPorts(IPortalObject? device)
        {
            if (device is null)
            {
                return new Dictionary<string, List<SerialPort>>();
            }

            var connectedObjects = _connectionsService.GetObjectConnections(device);
            var serialPorts = new Dictionary<string, List<SerialPort>>();
            // The key is the port name on the device's own end of each connection.
            foreach (var connectionGroup in connectedObjects.GroupBy(c => GetOpposingPort(c, device).PortName))
            {
                var availablePorts = connectionGroup.Select(c => GetNewObject(c, device)).Where(object_ =>
                    object_.PortalObject is IDevicePortalObject);

                // Pairs each far-end port name with the serial port of that name on the far
                // device.
                var connectedObjectPorts = availablePorts.Select(connection => new
                    {Connection = connection.PortName, Component = connection.PortalObject as IDevicePortalObject})
                    .SelectMany(availablePort => availablePort.Component.SerialPorts.Where(port =>
                        port.PortName == availablePort.Connection))
                    .Where(port => !(port is null)).ToList();

                if (connectedObjectPorts.Any())
                {
                    serialPorts.Add(connectionGroup.Key, connectedObjectPorts);
                }
            }

            return serialPorts;
        }

        /// <summary>
        /// For example, numbers "1", "1", "3" and a checked port numbered "1": the count is 2, so
        /// the search tries 1 (taken), then 2 (free) and returns 2. It returns Count + 1 when 1 to
        /// Count are all used, and -1 when the number is not duplicated.
        /// </summary>
        private static int GetValidStationNumber(IReadOnlyCollection<SerialPort> serialPorts, CommunicationPort port)
        {
            var maxLength = serialPorts.Count + 1;
            var validNumber = 1;
            if (serialPorts.Count(x => x.StationNumber == port.StationNumber) > 1)
            {
                while (validNumber < maxLength)
                {
                    var resultFound = serialPorts.Any(p => int.TryParse(p.StationNumber, out var number) && number == validNumber);
                    if (!resultFound)
                    {
                        return validNumber;
                    }

                    validNumber += 1;
                }

                return maxLength;
            }

            return -1;
        }
    }
}
