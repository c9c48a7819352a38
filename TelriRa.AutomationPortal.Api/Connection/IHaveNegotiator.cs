using System;
using System.IO.Ports;

namespace TelriRa.AutomationPortal.Api.Connection
{
    /// <summary>
    /// Creates the connection objects for the portal objects of <see cref="GetSupportedType"/>.
    /// </summary>
    public interface IHaveNegotiator
    {
        IConnectionObject GetEthernetConnectionObject(ConnectedObject source, ConnectedObject destination);

        /// <summary>
        /// Serial connections are built with explicit line settings, which the Ethernet form does
        /// not take.
        /// </summary>
        IConnectionObject GetSerialConnectionObject(ConnectedObject source, ConnectedObject destination, int baudRate, short dataBits,
            Parity parity, StopBits stopBits, SerialPortType serialPortType);

        Type GetSupportedType();
    }
}
