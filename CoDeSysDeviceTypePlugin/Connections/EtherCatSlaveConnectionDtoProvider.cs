/*
 * Turns an EtherCAT slave connection into an EtherCatSlaveConnectionDto and is exported through
 * MEF as an IConnectionDtoProvider matched by device type, connection type and protocol name.
 * Provide copies the name, GUID and device infos from the destination portal object. It adds one
 * init parameter per browsable ModbusInitProperty, then passes the DTO to the injected slot
 * configuration service to set up its slots. The caller's description file list is extended in
 * place before slot setup, so that service also sees this slave's files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Api.Connections;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using Portal.Api.Contract;
using Device = TelriRa.CoDeSysDeviceTypePlugin.Api.IODevice;
using ContractParameterSupport = TelriRa.CoDeSysPlugin.Contract.Connection.ParameterSupport;

namespace TelriRa.CoDeSysDeviceTypePlugin.Connections
{
    [Export(typeof(IConnectionDtoProvider))]
    internal class EtherCatSlaveConnectionDtoProvider : IConnectionDtoProvider
    {
        private readonly ISlotConfigurationService _slotConfigurationService;

        [ImportingConstructor]
        public EtherCatSlaveConnectionDtoProvider(ISlotConfigurationService slotConfigurationService)
        {
            _slotConfigurationService = slotConfigurationService;
        }

        public Type SupportedDeviceType => typeof(Device);

        public Type SupportedConnectionType => typeof(EthernetPort);

        public string SupportedProtocolName => "EtherCAT";

        /// <summary>
        /// The destination's portal object must also be an IOObject, an IDevicePortalObject that is
        /// an IPropertyOwner, and an ICoDeSysMappable, and its Device must be an ICoDeSysSlave;
        /// otherwise one of the casts throws InvalidCastException.
        /// </summary>
        public ConnectionDto Provide(IConnectedObject source, IConnectedObject destination,
            List<DevDescFile> devDescriptionsDescFiles, IProtocol protocol)
        {
            devDescriptionsDescFiles.AddRange(((ICoDeSysSlave) destination.PortalObject.Device).AbsoluteDevDescFiles);
            var ioObject = (IOObject) destination.PortalObject;
            var propertyOwner = (IPropertyOwner) (IDevicePortalObject) destination.PortalObject;

            CoDeSysDeviceBfiInitParameterDto coDeSysDeviceBfiInitParameterDto = null;

            // The device info list puts the protocol's entries before the slave's.
            // ParameterSupport is converted by numeric value and falls back to 0 when the device
            // is not an IODeviceBase.
            var connectionDto = new EtherCatSlaveConnectionDto
            {
                Name = destination.PortalObject.Name,
                GeneratedCoDeSysGuid = ((ICoDeSysMappable) destination.PortalObject).GeneratedCoDeSysGuid,
                CoDeSysDeviceInfos = new List<CoDeSysDeviceInfo>(protocol.CoDeSysDeviceInfos.Concat(((ICoDeSysSlave) destination.PortalObject.Device).CoDeSysDeviceInfos)),
                ParameterSupport = (ContractParameterSupport) ((int?) (ioObject.Device as IODeviceBase)?.ParameterSupport ?? 0)
            };

            var properties = propertyOwner.Properties.OfType<ModbusInitProperty>().Where(property => property.IsBrowsable);
            foreach (var property in properties)
            {
                coDeSysDeviceBfiInitParameterDto = new CoDeSysDeviceBfiInitParameterDto()
                {
                    Name = property.Name,
                    Value = property.Value,
                    Offset = property.Offset,
                    BitSize = property.Bit,
                    DefaultValue = property.DefaultValue
                };
                // DeviceId is only assigned here, so it keeps its default when there are no
                // browsable init properties.
                connectionDto.DeviceId = destination.PortalObject.Device.Id;

                connectionDto.CoDeSysDeviceInitParameterDtos.Add(coDeSysDeviceBfiInitParameterDto);
            }
            // Receives the description file list already extended with this slave's files by the
            // AddRange at the top of the method.
            _slotConfigurationService.SetupSlots(connectionDto, ioObject.Slots, devDescriptionsDescFiles, SupportedProtocolName);
            return connectionDto;
        }
    }
}
