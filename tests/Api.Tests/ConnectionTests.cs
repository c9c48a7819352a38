/*
 * Checks how ProtocolNegotiator picks one protocol for a link between two ports, and the address
 * settings of EthernetPort. Node is a bare IConnectablePortalObject that keeps ports in a list, so
 * a device can hold two ports with the same name. Device puts a disabled "X1" ahead of the enabled
 * one, so the negotiation tests expect the negotiator to pass over disabled ports. Negotiate
 * always links port "X1" on both sides.
 */
using System.Collections.Generic;
using System.Linq;
using Portal.Api.Contract;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Private.Protocols;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Localization;
using Xunit;

namespace Api.Tests
{
    public class ConnectionTests
    {
        /// <summary>
        /// Ports stay in the order they were added, and duplicates are kept; Remove takes out only
        /// the first equal entry.
        /// </summary>
        private class Node : IConnectablePortalObject
        {
            private readonly List<ICommunicationPort> m_Ports = new List<ICommunicationPort>();

            public IEnumerable<ICommunicationPort> CommunicationPorts => m_Ports;

            public void AddCommunicationPort(ICommunicationPort communicationPort) => m_Ports.Add(communicationPort);

            public void RemoveCommunicationPort(ICommunicationPort communicationPort) => m_Ports.Remove(communicationPort);
        }

        // A device whose port X1 has the protocols, beside a disabled port of the same name.
        private static Node Device(params Protocol[] protocols)
        {
            var node = new Node();
            node.AddCommunicationPort(new EthernetPort { PortName = "X1", Enabled = false });
            node.AddCommunicationPort(new EthernetPort { PortName = "X1", Protocols = protocols.ToList() });
            return node;
        }

        private static Protocol Protocol(string name, MasterSlaveMode mode, params ProtocolTarget[] targets)
        {
            return new Protocol { Name = name, MasterSlaveMode = mode, ProtocolTargets = targets.ToList(), CoDeSysDeviceInfos = new List<CoDeSysDeviceInfo>() };
        }

        /// <summary>
        /// No type arguments become null rather than an empty array, so the plain calls exercise
        /// the negotiator without a target filter.
        /// </summary>
        private static IProtocol Negotiate(Node source, Node destination, params System.Type[] supportedTargets)
        {
            return new ProtocolNegotiator().GetProtocol("X1", source, "X1", destination, supportedTargets.Length == 0 ? null : supportedTargets);
        }

        [Fact]
        public void ConnectedPortsAgreeOnASharedProtocolOfAMasterAndASlave()
        {
            var target = new HmiProtocolTarget();
            var modbusMaster = Protocol("Modbus", MasterSlaveMode.Master);
            modbusMaster.CoDeSysDeviceInfos.Add(new CoDeSysDeviceInfo { Type = 322 });

            // Both sides offer a Profinet master, which is no pair, so only Modbus (source master,
            // destination slave) can match. The result keeps the master's mode and CoDeSys info
            // (Type 322, from the source) and the slave's target instance (from the destination).
            var protocol = Negotiate(Device(Protocol("Profinet", MasterSlaveMode.Master), modbusMaster), Device(Protocol("Profinet", MasterSlaveMode.Master), Protocol("Modbus", MasterSlaveMode.Slave, target)));

            Assert.Equal("Modbus", protocol.Name);
            Assert.Equal(MasterSlaveMode.Master, protocol.MasterSlaveMode);
            Assert.Same(target, protocol.ProtocolTargets.Single());
            Assert.Equal(322, protocol.CoDeSysDeviceInfos.Single().Type);
        }

        [Fact]
        public void NoProtocolWithoutAMasterSlavePairOrASupportedTarget()
        {
            // Same name but two slaves gives no master/slave pair, so the result is null.
            Assert.Null(Negotiate(Device(Protocol("Modbus", MasterSlaveMode.Slave)), Device(Protocol("Modbus", MasterSlaveMode.Slave))));
            // Master and slave, but the names differ.
            Assert.Null(Negotiate(Device(Protocol("Modbus", MasterSlaveMode.Master)), Device(Protocol("Profinet", MasterSlaveMode.Slave))));
            // The only target is a plain ProtocolTarget, not the required HmiProtocolTarget, so
            // the filter rejects it.
            Assert.Null(Negotiate(Device(Protocol("Modbus", MasterSlaveMode.Master)), Device(Protocol("Modbus", MasterSlaveMode.Slave, new ProtocolTarget())), typeof(HmiProtocolTarget)));
            // The roles are swapped from the first test, so either the source or the destination
            // may be the master.
            Assert.NotNull(Negotiate(Device(Protocol("Modbus", MasterSlaveMode.Slave)), Device(Protocol("Modbus", MasterSlaveMode.Master, new HmiProtocolTarget())), typeof(HmiProtocolTarget)));

            var disabledOnly = new Node();
            disabledOnly.AddCommunicationPort(new EthernetPort { PortName = "X1", Enabled = false });
            // The destination's only "X1" is disabled, so no protocol is found.
            Assert.Null(Negotiate(Device(Protocol("Modbus", MasterSlaveMode.Master)), disabledOnly));
        }

        [Fact]
        public void EthernetSettingsThatDevicesValidateAreKeptAndAnnouncedUnderTheirOwnNames()
        {
            var port = new EthernetPort();
            var changed = new List<string>();
            port.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            port.IPAddress = "10.0.0.5";
            port.DefaultGateway = "10.0.0.1";
            port.Dns1 = "10.0.0.2";
            port.Dns2 = "dns";
            port.SubnetMask = "255.255.255.0";

            // A new port starts at 192.168.2.2.
            Assert.Equal("192.168.2.2", new EthernetPort().IPAddress);
            // Values are stored as given and not checked: "dns" is kept in Dns2.
            Assert.Equal(new[] { "10.0.0.5", "10.0.0.1", "10.0.0.2", "dns", "255.255.255.0" }, new[] { port.IPAddress, port.DefaultGateway, port.Dns1, port.Dns2, port.SubnetMask });
            // DevicePortalObject revalidates on these notifications and names each bad value with the text of its property name.
            Assert.Equal(new[] { "IPAddress", "DefaultGateway", "Dns1", "Dns2", "SubnetMask" }, changed);
            // Each name must also be a key in ApiTexts whose text ends with " is not valid".
            Assert.All(changed, name => Assert.EndsWith(" is not valid", LocalizedString.Get(name, typeof(ApiTexts))));
        }
    }
}
