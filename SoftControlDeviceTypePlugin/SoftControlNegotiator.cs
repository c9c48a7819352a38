/*
 * Builds SoftControl connection objects for the connection layer. An Ethernet object is built from
 * just the two endpoints. A serial object also carries the given baud rate, data bits, parity,
 * stop bits and port type. Registered through MEF under IHaveNegotiator and tied to
 * SoftControlObject.
 */
using System;
using System.ComponentModel.Composition;
using System.IO.Ports;

using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.SoftControlDeviceTypePlugin.Api;

namespace TelriRa.SoftControlDeviceTypePlugin
{
    [Export(typeof(IHaveNegotiator))]
    public class SoftControlNegotiator : IHaveNegotiator
    {
        public IConnectionObject GetEthernetConnectionObject(ConnectedObject source, ConnectedObject destination)
        {
            var softControlEthernetConnectionObject = new SoftControlEthernetConnectionObject(source, destination);
            return softControlEthernetConnectionObject;
        }

        public IConnectionObject GetSerialConnectionObject(ConnectedObject source, ConnectedObject destination, int baudRate, short dataBits,
            Parity parity, StopBits stopBits, SerialPortType serialPortType)
        {
            var softControlSerialConnectionObject = new SoftControlSerialConnectionObject(source, destination)
            {
                BaudRate = baudRate,
                DataBits = dataBits,
                Parity = parity,
                StopBits = stopBits,
                SerialPortType = serialPortType
            };
            return softControlSerialConnectionObject;
        }

        public Type GetSupportedType()
        {
            // Reports the portal object type, not the device type that the other providers in this
            // plugin report.
            return typeof(SoftControlObject);
        }
    }
}
