/*
 * Builds a Modbus TCP master connection DTO for a generic CODESYS slave reached over Ethernet, and
 * holds the struct-definition step that the serial provider shares. Provide takes the master and
 * slave IP addresses from the enabled ports named by source and destination, and copies offsets
 * and the station number from the slave. It turns each slot into a contract Slot whose pin count
 * is taken for this protocol. It then calls AddStructDefinitions, which needs the finished slot
 * list to size the channel.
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
    class ModbusTcpMasterConnectionDtoProvider : IConnectionDtoProvider
    {
        public Type SupportedDeviceType => typeof(GenericCodesysSlaveDevice);

        public Type SupportedConnectionType => typeof(EthernetPort);
        public string SupportedProtocolName => @"Modbus TCP";

        public ConnectionDto Provide(IConnectedObject source, IConnectedObject destination, List<DevDescFile> devDescriptionsDescFiles, IProtocol protocol)
        {
            // Both lookups use Single, so each side needs exactly one enabled Ethernet port with
            // the connection's port name; none or several throw InvalidOperationException.
            var sourceEthernetPort = ((IDevicePortalObject)source.PortalObject).EthernetPorts.Single(_ => _.Enabled && _.PortName == source.PortName);
            var destinationEthernetPort = ((IDevicePortalObject)destination.PortalObject).EthernetPorts.Single(_ => _.Enabled && _.PortName == destination.PortName);

            // Unlike the serial DTO, this one carries the device id and both IP addresses. The
            // protocol's device infos are copied into a new list, so adding to the DTO's list
            // leaves the protocol's list as it was.
            var modbusDto = new ModbusTcpMasterConnectionDto
            {
                DeviceId = destination.PortalObject.Device.Id,
                MasterIpAddress = sourceEthernetPort.IPAddress,
                SlaveIpAddress = destinationEthernetPort.IPAddress,
                Name = destination.PortalObject.Name,
                CoDeSysDeviceInfos = new List<CoDeSysDeviceInfo>(protocol.CoDeSysDeviceInfos),
                GeneratedCoDeSysGuid = ((ICoDeSysMappable)destination.PortalObject).GeneratedCoDeSysGuid,
                StationNumber = destinationEthernetPort.StationNumber,
                ReadOffset = ((GenericCodesysSlaveObject)destination.PortalObject).ReadOffset,
                WriteOffset = ((GenericCodesysSlaveObject)destination.PortalObject).WriteOffset,
            };

            foreach (var slot in ((GenericCodesysSlaveObject)destination.PortalObject).Slots)
            {
                // The cast throws if a slot is not a GenericCodesysSlotObject; its type is then
                // matched to the contract SlotType by name, and an unmatched name throws
                // ArgumentException.
                var slotTypeString = ((GenericCodesysSlotObject)slot).SlotType;

                if (!Enum.TryParse(slotTypeString.ToString(), out TelriRa.CoDeSysPlugin.Contract.Connection.SlotType slotType))
                {
                    throw new ArgumentException(@"Unable to convert CoDeSysPlugin.ContractConnection to Slot.SlotType", slotTypeString.ToString());
                }

                // StructName is left empty, and NumberOfPins counts only the pins GetPins returns
                // for Modbus TCP; AddStructDefinitions fills in the layout afterwards.
                var generatedSlot = new TelriRa.CoDeSysPlugin.Contract.Connection.Slot
                {
                    Name = slot.Name,
                    StructName = string.Empty,
                    NumberOfPins = slot.GetPins(SupportedProtocolName).Count(),
                    Type = slotType,
                };

                modbusDto.Slots.Add(generatedSlot);
            }

            AddStructDefinitions(modbusDto);

            return modbusDto;
        }

        /// <summary>
        /// Gives the DTO the struct definitions that the CODESYS side reads: each slot is a word array, a word per pin, mapped element by element,
        /// and one master channel reads the input words at the read offset and writes the output words at the write offset.
        /// </summary>
        internal static void AddStructDefinitions(ModbusMasterConnectionDto modbusDto)
        {
            // Each slot gets a single entry, flagged as input when the slot type is Input, holding
            // NumberOfPins WORD elements of 16 bits each; a slot with three pins yields elements
            // [0], [1] and [2], and a slot with zero pins yields none.
            modbusDto.Slots.ForEach(slot => slot.StructDefinition = new SlotStructDefinition
            {
                StructEntries = new List<SlotStructEntry>
                {
                    new SlotStructEntry
                    {
                        IsInput = slot.Type == TelriRa.CoDeSysPlugin.Contract.Connection.SlotType.Input,
                        StructEntries = Enumerable.Range(0, slot.NumberOfPins).Select(i => new SlotStructEntry { Name = $"[{i}]", DataType = @"WORD", BitLen = 16 }).ToList(),
                    }
                }
            });

            // Only Input and Output slots are counted. For example, input slots of 2 and 3 pins
            // and one output slot of 4 pins give readLength 5 and writeLength 4.
            var readLength = modbusDto.Slots.Where(_ => _.Type == TelriRa.CoDeSysPlugin.Contract.Connection.SlotType.Input).Sum(_ => _.NumberOfPins);
            var writeLength = modbusDto.Slots.Where(_ => _.Type == TelriRa.CoDeSysPlugin.Contract.Connection.SlotType.Output).Sum(_ => _.NumberOfPins);

            // Replaces any earlier struct definition on the DTO with a single master channel that
            // is triggered by cycle, has error handling switched on, and takes its offsets from
            // the DTO.
            modbusDto.StructDefinition = new SlotStructDefinition
            {
                Channels = new List<ChannelConfiguration>
                {
                    new ChannelConfiguration
                    {
                        Name = @"Master Channel",
                        AccessRight = @"ReadWrite",
                        AccessType = readLength > 0 && writeLength == 0 ? 4 : readLength == 0 && writeLength > 0 ? 16 : 23,
                        ReadOffset = modbusDto.ReadOffset,
                        ReadLength = readLength,
                        WriteOffset = modbusDto.WriteOffset,
                        WriteLength = writeLength,
                        Trigger = Trigger.Cycle,
                        ErrorHandling = true,
                    }
                }
            };
        }
    }
}
