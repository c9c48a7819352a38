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
            var sourceEthernetPort = ((IDevicePortalObject)source.PortalObject).EthernetPorts.Single(_ => _.Enabled && _.PortName == source.PortName);
            var destinationEthernetPort = ((IDevicePortalObject)destination.PortalObject).EthernetPorts.Single(_ => _.Enabled && _.PortName == destination.PortName);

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
                var slotTypeString = ((GenericCodesysSlotObject)slot).SlotType;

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

            return modbusDto;
        }
    }
}
