/*
 * Declares a provider contract that builds a ConnectionDto from a source, a destination, device
 * description files and a protocol. Three read-only properties name the device type, connection
 * type and protocol name a provider supports.
 */
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using System;
using System.Collections.Generic;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api.Connections
{
    public interface IConnectionDtoProvider
    {
        Type SupportedDeviceType { get; }

        Type SupportedConnectionType { get; }

        string SupportedProtocolName { get; }

        ConnectionDto Provide(IConnectedObject source, IConnectedObject destination,List<DevDescFile> devDescriptionsDescFiles, IProtocol protocol);
    }
}
