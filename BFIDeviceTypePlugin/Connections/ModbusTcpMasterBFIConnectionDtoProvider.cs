using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Api.Connections;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using Portal.Api.Contract;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace BFIDeviceTypePlugin.Connections
{
    /// <summary>
    /// ConnectionDtoProvider for the master end of a ModbusTcpMaster BFI connection.
    /// </summary>
    [Export(typeof(IConnectionDtoProvider))]
    internal class ModbusTcpMasterBFIConnectionDtoProvider : IConnectionDtoProvider
    {
        /// <summary>
        /// Gets the type of the supported devices.
        /// </summary>
        public Type SupportedDeviceType
        {
            get
            {
                return typeof(BFIDevice);
            }
        }

        /// <summary>
        /// Gets the type of the supported connection.
        /// </summary>
        public Type SupportedConnectionType
        {
            get
            {
                return typeof(EthernetPort);
            }
        }

        /// <summary>
        /// Gets the supported protocol name.
        /// </summary>
        public string SupportedProtocolName
        {
            get
            {
                return "Modbus Tcp Master BFI";
            }
        }

        /// <summary>
        /// Provides a new ConnectionDto object.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destination">The destination.</param>
        /// <param name="devDescriptionsDescFiles">The DevDesc files.</param>
        /// <param name="protocol">The protocol.</param>
        /// <returns>
        /// A newly instantiated ConnectionDto object with the data from the destination object.
        /// </returns>
        public ConnectionDto Provide(IConnectedObject source, IConnectedObject destination, List<DevDescFile> devDescriptionsDescFiles, IProtocol protocol)
        {
            var portalObject = destination.PortalObject as IDevicePortalObject;
            // Single throws unless exactly one enabled Ethernet port of the destination has the
            // connected port name.
            var ethernetPort = portalObject?.EthernetPorts.Single((EthernetPort e) => e.Enabled == true && e.PortName == destination.PortName);
            // FirstOrDefault gives a null StructDefinition, rather than an exception, when no
            // definition lists "Modbus_Tcp_Master_BFI".
            var slotStructDefinition = (destination.PortalObject.Device as BFIDevice).StructDefinitions.FirstOrDefault(x => x.Protocols.Any(p => p == "Modbus_Tcp_Master_BFI"));
            Property cycleTimeProperty = null;

            // A missing Properties list or a missing "CycleTime" property leaves the cycle time at
            // 0.
            if (portalObject?.Properties != null)
            {
                cycleTimeProperty = portalObject.Properties.FirstOrDefault(x => x.Name == "CycleTime");
            }

            // int.Parse uses the current culture. A non-numeric value throws FormatException, and
            // a null value throws ArgumentNullException.
            var cycleTime = cycleTimeProperty != null ? int.Parse(cycleTimeProperty.Value) : 0;

            var devDesc = new ModbusTcpMasterBFIConnectionDto()
            {
                CycleTime = cycleTime,
                DeviceId = destination.PortalObject.Device.Id,
                Name = destination.PortalObject.Name,
                CoDeSysDeviceInfos = new List<CoDeSysDeviceInfo>(protocol.CoDeSysDeviceInfos),
                GeneratedCoDeSysGuid = ((TelriRa.AutomationPortal.Api.IOs.ICoDeSysMappable)destination.PortalObject).GeneratedCoDeSysGuid,
                SlaveIpAddress = ethernetPort.IPAddress,
                StationNumber = ethernetPort.StationNumber,
                StructDefinition = slotStructDefinition,
            };
            return devDesc;
        }
    }
}
