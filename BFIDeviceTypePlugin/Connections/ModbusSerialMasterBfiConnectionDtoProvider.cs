/*
 * Builds the connection DTO for a Modbus serial master link to a BFI device and exports it through
 * MEF as an IConnectionDtoProvider. The three Supported properties give the device type,
 * connection type and protocol name this provider answers to. Provide reads the destination's
 * matching serial port and the BFI struct definition tagged for this protocol. It copies their
 * settings, the protocol's CoDeSys device infos and the destination's generated GUID into a new
 * DTO. The port number is taken from the source side's port name, not the destination's.
 */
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
    /// <inheritdoc cref="IConnectionDtoProvider"/>
    /// </summary>
    [Export(typeof(IConnectionDtoProvider))]
    internal class ModbusSerialMasterBfiConnectionDtoProvider : IConnectionDtoProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModbusSerialMasterBfiConnectionDtoProvider"/> class.
        /// </summary>
        [ImportingConstructor]
        public ModbusSerialMasterBfiConnectionDtoProvider()
        {
        }

        /// <inheritdoc/>
        public Type SupportedDeviceType
        {
            get { return typeof(BFIDevice); }
        }

        /// <inheritdoc/>
        public Type SupportedConnectionType
        {
            get { return typeof(SerialPort); }
        }

        /// <inheritdoc/>
        public string SupportedProtocolName
        {
            get { return "Modbus Serial Master BFI"; }
        }

        /// <inheritdoc/>
        public ConnectionDto Provide(IConnectedObject source, IConnectedObject destination, List<DevDescFile> devDescriptionsDescFiles, IProtocol protocol)
        {
            // Single throws unless exactly one enabled port carries the destination's port name,
            // and the cast throws if the portal object is not an IDevicePortalObject.
            var serialPort = ((IDevicePortalObject)destination.PortalObject).SerialPorts.Single((SerialPort p) => p.Enabled == true && p.PortName == destination.PortName);
            // First throws when no struct definition lists the "Modbus_Serial_Master_BFI"
            // protocol.
            var slotStructDefinition = (destination.PortalObject.Device as BFIDevice).StructDefinitions.First(x => x.Protocols.Any(p => p == "Modbus_Serial_Master_BFI"));

            // Unset nullable port settings become 0. A null StopBits, for example, yields a
            // StopBits of 0.
            var devDesc = new ModbusSerialMasterBfiConnectionDto()
            {
                Name = destination.PortalObject.Name,
                BaudRate = serialPort.BaudRate ?? 0,
                Port = GetPortNumber(source.PortName),
                DataBits = serialPort.DataBits ?? 0,
                StopBits = (short)(serialPort.StopBits ?? 0),
                Parity = serialPort.Parity ?? 0,
                CoDeSysDeviceInfos = new List<CoDeSysDeviceInfo>(protocol.CoDeSysDeviceInfos),
                GeneratedCoDeSysGuid = ((TelriRa.AutomationPortal.Api.IOs.ICoDeSysMappable)destination.PortalObject).GeneratedCoDeSysGuid,
                StationNumber = serialPort.StationNumber,
                StructDefinition = slotStructDefinition,
            };

            return devDesc;
        }

        private static int GetPortNumber(string portName)
        {
            // Maps known port names to 1-based numbers; "RS485:2", for example, gives 3.
            switch (portName)
            {
                case "COM1":
                    return 1;
                case "RS485:1":
                    return 2;
                case "RS485:2":
                    return 3;
                case "RS485:3":
                    return 4;
            }

            // Any other name gives 0, including null, since a null string matches no case.
            return 0;
        }
    }
}
