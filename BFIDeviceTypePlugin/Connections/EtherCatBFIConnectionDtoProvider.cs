/*
 * Supplies the connection data object for an Ethernet connection whose destination is a BFIDevice,
 * and is exported for MEF as an IConnectionDtoProvider that matches on device type, connection
 * type and protocol name. Provide adds the destination's device description files to the caller's
 * list. It then takes the first struct definition listing the Ethernet protocol and merges the
 * protocol's CoDeSys device infos with the device's, protocol entries first. Last, it adds one
 * init parameter entry for each browsable ModbusInitProperty on the destination.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Api.Connections;
using TelriRa.CoDeSysPlugin.Contract.Connection;

namespace BFIDeviceTypePlugin.Connections
{
    [Export(typeof(IConnectionDtoProvider))]
    internal class EtherCatBFIConnectionDtoProvider : IConnectionDtoProvider
    {
        public Type SupportedDeviceType => typeof(BFIDevice);

        public Type SupportedConnectionType => typeof(EthernetPort);

        public string SupportedProtocolName => "Ethernet";

        /// <summary>
        /// The casts need the destination device to be both ICoDeSysSlave and BFIDevice, and its
        /// portal object to be ICoDeSysMappable; otherwise they throw. First throws if no struct
        /// definition lists "Ethernet".
        /// </summary>
        public ConnectionDto Provide(IConnectedObject source, IConnectedObject destination, List<DevDescFile> devDescriptionsDescFiles, IProtocol protocol)
        {
            var destinationConnectedDevice = destination.PortalObject.Device;

            // This appends to the caller's list in place rather than returning the files.
            devDescriptionsDescFiles.AddRange(((ICoDeSysSlave)destinationConnectedDevice).AbsoluteDevDescFiles);

            // Only one struct definiton is supported so take the first one that supports the chosen protocol.
            var structDefinition = ((BFIDevice)destinationConnectedDevice).StructDefinitions
                                                                          .First(x => x.Protocols.Any(p => p == SupportedProtocolName));

            // Create connection dto
            var connectionDto = new EtherCatBFIConnectionDto
            {
                Name = destination.PortalObject.Name,
                GeneratedCoDeSysGuid = ((ICoDeSysMappable)destination.PortalObject).GeneratedCoDeSysGuid,
                CoDeSysDeviceInfos = new List<Portal.Api.Contract.CoDeSysDeviceInfo>(protocol.CoDeSysDeviceInfos.Concat(((ICoDeSysSlave)destination.PortalObject.Device).CoDeSysDeviceInfos)),
                StructDefinition = structDefinition
            };

            // Populate Elements based on ModbusInitProperties
            var modbusInitParameterDtos = (destination.PortalObject as IDevicePortalObject).Properties.OfType<ModbusInitProperty>().Where(p => p.IsBrowsable);

            // Properties keep their order, so a device with browsable A, hidden B and browsable C
            // yields two entries: A, then C.
            foreach (var modbusInitProperty in modbusInitParameterDtos)
            {
                var modbusInitParameterDto = new CoDeSysDeviceBfiInitParameterDto()
                {
                    Name = modbusInitProperty.Name,
                    Value = modbusInitProperty.Value,
                    Offset = modbusInitProperty.Offset,
                    BitSize = modbusInitProperty.Bit,
                    DefaultValue = modbusInitProperty.DefaultValue
                };

                // DeviceId is assigned only inside this loop. With no browsable ModbusInitProperty
                // it keeps its default value.
                connectionDto.DeviceId = destination.PortalObject.Device.Id;
                connectionDto.CoDeSysDeviceInitParameterDtos.Add(modbusInitParameterDto);
            }

            return connectionDto;
        }
    }
}
