/*
 * Builds a Modbus serial master connection DTO for a generic CODESYS slave reached over a serial
 * port. Provide takes the baud rate, data bits, stop bits, parity and station number from the
 * destination's enabled serial port. It turns each slot of the slave into a contract Slot with its
 * pin count for this protocol. It then reuses the TCP provider's AddStructDefinitions to build the
 * word arrays and the master channel. The port number comes from the source side's port name.
 */
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Api.Connections;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using Portal.Api.Contract;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace GenericDeviceTypePlugin.Connections

{
    [Export(typeof(IConnectionDtoProvider))]
    class ModbusSerialMasterConnectionDtoProvider : IConnectionDtoProvider
    {
        public Type SupportedDeviceType => typeof(GenericCodesysSlaveDevice);
        public Type SupportedConnectionType => typeof(SerialPort);
        public string SupportedProtocolName => @"Modbus SL";

        /// <summary>
        /// Maps a port name to a number by exact, case-sensitive match: COM1 gives 1, RS485:1 to
        /// RS485:3 give 2 to 4, and any other name gives 0.
        /// </summary>
        private static int GetPortNumber(string portName)
        {
            if (portName == @"COM1")
                return 1;
            else if (portName == @"RS485:1")
                return 2;
            else if (portName == @"RS485:2")
                return 3;
            else if (portName == @"RS485:3")
                return 4;
            else
                return 0;
        }

        public ConnectionDto Provide(IConnectedObject source, IConnectedObject destination, List<DevDescFile> devDescriptionsDescFiles, IProtocol protocol)
        {
            // Single throws if no enabled port has the destination's port name, or if more than
            // one does.
            var serialPort = ((IDevicePortalObject)destination.PortalObject).SerialPorts.Single(_ => _.Enabled && _.PortName == destination.PortName);

            // A missing baud rate, data bits, stop bits or parity falls back to 0. Stop bits and
            // parity are converted by number, so a missing parity becomes Parity.None (0). The
            // protocol's device infos are copied into a new list.
            var modbusDto = new ModbusSerialMasterConnectionDto
            {
                Name = destination.PortalObject.Name,
                BaudRate = serialPort.BaudRate ?? 0,
                Port = GetPortNumber(source.PortName),
                DataBits = serialPort.DataBits ?? 0,
                StopBits = (short)(serialPort.StopBits.GetValueOrDefault()),
                Parity = (System.IO.Ports.Parity)(serialPort.Parity.GetValueOrDefault()),
                CoDeSysDeviceInfos = new List<CoDeSysDeviceInfo>(protocol.CoDeSysDeviceInfos),
                GeneratedCoDeSysGuid = ((ICoDeSysMappable)destination.PortalObject).GeneratedCoDeSysGuid,
                StationNumber = serialPort.StationNumber,
                ReadOffset = ((GenericCodesysSlaveObject)destination.PortalObject).ReadOffset,
                WriteOffset = ((GenericCodesysSlaveObject)destination.PortalObject).WriteOffset,
            };

            // Slots are added in the slave's order, and AddStructDefinitions later maps them in
            // that same order.
            foreach (var slot in ((GenericCodesysSlaveObject)destination.PortalObject).Slots)
            {
                var slotTypeString = ((GenericCodesysSlotObject)slot).SlotType;

                // SlotType is matched to the contract enum by its string name, and Enum.TryParse
                // also accepts numeric strings. A value that matches nothing throws
                // ArgumentException, with the value as the parameter name.
                if (!Enum.TryParse(slotTypeString.ToString(), out TelriRa.CoDeSysPlugin.Contract.Connection.SlotType slotType))
                {
                    throw new ArgumentException(@"Unable to convert CoDeSysPlugin.ContractConnection to Slot.SlotType", slotTypeString.ToString());
                }

                var generatedSlot = new TelriRa.CoDeSysPlugin.Contract.Connection.Slot
                {
                    Name = slot.Name,
                    StructName = string.Empty,
                    NumberOfPins = slot.GetPins(SupportedProtocolName).Count(),
                    Type = slotType,
                };

                modbusDto.Slots.Add(generatedSlot);
            }

            // Must run after every slot is added, because the channel's read and write lengths are
            // summed from the slots' pin counts.
            ModbusTcpMasterConnectionDtoProvider.AddStructDefinitions(modbusDto);

            return modbusDto;
        }
    }
}
