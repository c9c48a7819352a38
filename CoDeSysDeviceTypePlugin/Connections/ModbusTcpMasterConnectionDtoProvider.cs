/*
 * Builds the connection description that a Modbus TCP master needs to reach an IO device over
 * Ethernet. Provide looks up the enabled Ethernet port on each side: the master port on the source
 * and the slave port on the target. It copies their IP addresses and the target IO object's
 * settings into a new DTO. As in the serial variant, it then checks the slot order, has the slot
 * service set up the slots, and finally derives the channel configuration from the completed DTO.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Issues;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Api.Connections;
using TelriRa.CoDeSysDeviceTypePlugin.Api.Logic;
using TelriRa.CoDeSysDeviceTypePlugin.Texts;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.Common.Messages;

namespace TelriRa.CoDeSysDeviceTypePlugin.Connections
{
    /// <summary>
    /// Exported to MEF as an IConnectionDtoProvider; it handles IODevice targets on Ethernet ports.
    /// </summary>
    [Export(typeof(IConnectionDtoProvider))]
    internal class ModbusTcpMasterConnectionDtoProvider : IConnectionDtoProvider
    {
        #region Fields

        [ImportingConstructor]
        public ModbusTcpMasterConnectionDtoProvider(
            ISlotConfigurationService slotConfigurationService,
            IMessageService messageService,
            ModbusChannelConfigurationProvider channelConfigurationProvider)
        {
            this.slotConfigurationService = slotConfigurationService;
            this.messageService = messageService;
            this.channelConfigurationProvider = channelConfigurationProvider;
        }

        /// <summary>
        /// Injected by MEF through the importing constructor and reused for each Provide call.
        /// </summary>
        private readonly ISlotConfigurationService slotConfigurationService;
        private readonly ModbusChannelConfigurationProvider channelConfigurationProvider;
        private readonly IMessageService messageService; 

        #endregion

        #region IConnectionDtoProvider Members

        public Type SupportedDeviceType
        {
            get { return typeof(IODevice); }
        }

        public Type SupportedConnectionType
        {
            get { return typeof(EthernetPort); }
        }

        public string SupportedProtocolName
        {
            get { return ResourceStringCache.GetResourceString(19443); }
        }

        /// <summary>
        /// The source object acts as the Modbus master and the destination as the slave IO device.
        /// </summary>
        public ConnectionDto Provide(IConnectedObject source, IConnectedObject destination, List<DevDescFile> devDescriptionsDescFiles, IProtocol protocol)
        {
            var target = destination;
            // Single throws unless exactly one enabled Ethernet port on the source matches the
            // source's port name; the slave lookup below follows the same rule on the target.
            var masterPort = ((IDevicePortalObject)source.PortalObject).EthernetPorts.Single(x => x.Enabled && x.PortName == source.PortName);
            var slavePort = ((IDevicePortalObject)target.PortalObject).EthernetPorts.Single(x => x.Enabled && x.PortName == target.PortName);

            // The cast throws if the target's portal object is not an IOObject.
            var ioObject = (IOObject)target.PortalObject;

            // The station number comes from the slave port. Parameter support is Disabled unless
            // the target's device is an IODeviceBase, and the slave init infos stay null if the
            // service returns null.
            var connectionDto = new ModbusTcpMasterConnectionDto
                                {
                                    DeviceId = target.PortalObject.Device.Id,
                                    Name = target.PortalObject.Name,
                                    CoDeSysDeviceInfos = new List<Portal.Api.Contract.CoDeSysDeviceInfo>(protocol.CoDeSysDeviceInfos),
                                    GeneratedCoDeSysGuid = ((ICoDeSysMappable)target.PortalObject).GeneratedCoDeSysGuid,
                                    MasterIpAddress = masterPort.IPAddress,
                                    SlaveIpAddress = slavePort.IPAddress,
                                    StationNumber = slavePort.StationNumber,
                                    ReadOffset = ioObject.ReadOffset,
                                    WriteOffset = ioObject.WriteOffset,
                                    ParameterSupport = ioObject.Device is IODeviceBase deviceBase  ? deviceBase.ParameterSupport : ParameterSupport.Disabled,
                                    ModbusSlaveInitInfos = slotConfigurationService.CreateModbusSlaveInitInfos(ioObject)?.ToList()
                                };

            var ioSlotLogic = new IOSlotLogic(ioObject);

            // If the slot order fails the check, the DTO is still returned, but with IO mapping
            // turned off and a warning listing the IO object's issues.
            if (!ioSlotLogic.IsSlotOrderValid())
            {
                connectionDto.GenerateIoMapping = false;
                var issues = string.Join("\r\n", ioObject.Issues.Select(x => x.Message));
                messageService.AddMessage(string.Format(PluginTexts.LocalizedString08, ioObject.Name, issues), LogLevel.Warning);
            }

            // The protocol name passed here is the same resource text this provider reports as its
            // supported protocol.
            slotConfigurationService.SetupSlots(connectionDto, ioObject.Slots, devDescriptionsDescFiles, SupportedProtocolName);

            // Built last so that GetChannelConfigurations receives the DTO after SetupSlots has
            // changed it; StructEntries starts out empty.
            connectionDto.StructDefinition = new SlotStructDefinition
            {
                Channels = channelConfigurationProvider.GetChannelConfigurations(connectionDto),
                StructEntries = new List<SlotStructEntry>()
            };

            return connectionDto;
        }

        #endregion
    }
}
