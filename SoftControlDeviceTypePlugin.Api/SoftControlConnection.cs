/*
 * Splits a list of connections into HMI and PLC groups for soft control devices, and MEF exports
 * it as the ISoftControlConnection implementation. Each query filters the ethernet and serial
 * connection objects separately, then joins them with ethernet first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Connection;

namespace TelriRa.SoftControlDeviceTypePlugin.Api
{
    /// <summary>
    /// MEF supplies this class wherever an ISoftControlConnection import is requested.
    /// </summary>
    [Export(typeof(ISoftControlConnection))]
    class SoftControlConnection : ISoftControlConnection
    {
        public IEnumerable<ConnectionObject> GetHmiConnections(IEnumerable<ConnectionObject> connections)
        {
            // Ethernet connections marked Both count as HMI here and also as PLC in
            // GetPlcConnections, so one connection can appear in both results.
            var hmiEthernetConnections = connections
                .OfType<SoftControlEthernetConnectionObject>()
                .Where(a => a.SoftControlEthernetConnectionType == SoftControlEthernetConnectionType.Hmi || a.SoftControlEthernetConnectionType == SoftControlEthernetConnectionType.Both)
                .ToArray();

            // Serial connections are kept only when their type is exactly Hmi.
            var hmiSerialConnections = connections.OfType<SoftControlSerialConnectionObject>()
                .Where(a => a.SoftControlSerialConnectionType == SoftControlSerialConnectionType.Hmi)
                .ToArray();

            // Both arrays are cast up to ConnectionObject so Concat can join them. The result is
            // built at once, so an empty input gives an empty array.
            return hmiEthernetConnections.Select(a => (ConnectionObject)a).Concat(hmiSerialConnections.Select(a => (ConnectionObject)a)).ToArray();
        }

        public IEnumerable<ConnectionObject> GetPlcConnections(IEnumerable<ConnectionObject> connections)
        {
            var plcEthernetConnections = connections
                .OfType<SoftControlEthernetConnectionObject>()
                .Where(a => a.SoftControlEthernetConnectionType == SoftControlEthernetConnectionType.Plc || a.SoftControlEthernetConnectionType == SoftControlEthernetConnectionType.Both)
                .ToArray();

            var plcSerialConnections = connections.OfType<SoftControlSerialConnectionObject>()
                .Where(a => a.SoftControlSerialConnectionType == SoftControlSerialConnectionType.Plc)
                .ToArray();

            return plcEthernetConnections.Select(a => (ConnectionObject)a).Concat(plcSerialConnections.Select(a => (ConnectionObject)a)).ToArray();
        }

        public Type GetSupportedType()
        {
            return typeof(SoftControlObject);
        }
    }
}
