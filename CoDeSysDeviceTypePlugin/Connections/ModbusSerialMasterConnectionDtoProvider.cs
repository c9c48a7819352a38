/*
 * Builds the connection description that a Modbus serial master needs to address an IO device over
 * a serial port. Provide reads the target's enabled serial port settings, turns the source's port
 * name into a port number, and copies the target IO object's offsets, parameter support and slave
 * init infos into a new DTO. It then checks the slot order, has the slot configuration service
 * fill in the slots, and only afterwards builds the channel configuration from the filled DTO.
 * Instances are created through MEF, which passes the three services to the constructor.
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
using Parity = System.IO.Ports.Parity;
using StopBits = System.IO.Ports.StopBits;

namespace TelriRa.CoDeSysDeviceTypePlugin.Connections
{
    /// <summary>
    /// Exported to MEF as an IConnectionDtoProvider; the three properties below state the device
    /// type, connection type and protocol name it handles.
    /// </summary>
    [Export(typeof(IConnectionDtoProvider))]
    internal class ModbusSerialMasterConnectionDtoProvider : IConnectionDtoProvider
    {
        #region Fields

        [ImportingConstructor]
        public ModbusSerialMasterConnectionDtoProvider(
            ISlotConfigurationService slotConfigurationService,
            ModbusChannelConfigurationProvider channelConfigurationProvider,
            IMessageService messageService)
        {
            this.slotConfigurationService = slotConfigurationService;
            this.channelConfigurationProvider = channelConfigurationProvider;
            this.messageService = messageService;
        }

        /// <summary>
        /// Set once by the importing constructor and shared by every Provide call.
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
            get { return typeof(SerialPort); }
        }

        public string SupportedProtocolName
        {
            // The resource text is compared with the protocol name and is also passed to
            // SetupSlots in Provide.
            get { return ResourceStringCache.GetResourceString(19348); }
        }

        public ConnectionDto Provide(IConnectedObject source, IConnectedObject destination, List<DevDescFile> devDescriptionsDescFiles, IProtocol protocol)
        {
            // Port settings, name and mapping data all come from the destination; only the port
            // number comes from the source.
            var target = destination;
            // Single throws if the target has no enabled serial port with this name, or more than
            // one.
            var serialPort = ((IDevicePortalObject)target.PortalObject).SerialPorts.Single(x => x.Enabled && x.PortName == target.PortName);

            var ioObject = (IOObject)target.PortalObject;

            // Unset nullable port settings fall back to zero or None. For example, a null StopBits
            // becomes StopBits.None, which is stored as the short 0.
            var connectionDto = new ModbusSerialMasterConnectionDto
                                {
                                    Name = target.PortalObject.Name,
                                    BaudRate = serialPort.BaudRate ?? 0,
                                    Port = GetPortNumber(source.PortName),
                                    DataBits = serialPort.DataBits ?? 0,
                                    StopBits = (short)(serialPort.StopBits ?? StopBits.None),
                                    Parity = serialPort.Parity ?? Parity.None,
                                    CoDeSysDeviceInfos = new List<Portal.Api.Contract.CoDeSysDeviceInfo>(protocol.CoDeSysDeviceInfos),
                                    GeneratedCoDeSysGuid = ((ICoDeSysMappable)target.PortalObject).GeneratedCoDeSysGuid,
                                    StationNumber = serialPort.StationNumber,
                                    WriteOffset = ioObject.WriteOffset,
                                    ReadOffset = ioObject.ReadOffset,
                                    ParameterSupport = ioObject.Device is IODeviceBase deviceBase ? deviceBase.ParameterSupport : ParameterSupport.Disabled,
                                    ModbusSlaveInitInfos = slotConfigurationService.CreateModbusSlaveInitInfos(ioObject)?.ToList()
                                };

            var ioSlotLogic = new IOSlotLogic(ioObject);

            // An invalid slot order does not stop the DTO from being built. It only turns off IO
            // mapping and logs a warning.
            if (!ioSlotLogic.IsSlotOrderValid())
            {
                connectionDto.GenerateIoMapping = false;
                // Every issue message on the IO object is listed in the warning, one per line.
                var issues = string.Join("\r\n", ioObject.Issues.Select(x => x.Message));
                messageService.AddMessage(string.Format(PluginTexts.LocalizedString08, ioObject.Name, issues), LogLevel.Warning);
            }

            // Runs after the DTO is fully populated and before the struct definition is built, so
            // the channel configuration below is computed from the DTO in its post-setup state.
            slotConfigurationService.SetupSlots(connectionDto, ioObject.Slots, devDescriptionsDescFiles, SupportedProtocolName);

            connectionDto.StructDefinition = new SlotStructDefinition
            {
                Channels = channelConfigurationProvider.GetChannelConfigurations(connectionDto),
                StructEntries = new List<SlotStructEntry>()
            };

            return connectionDto;
        }

        #endregion

        /// <summary>
        /// Compares the name with four resource texts in order and returns 1 to 4 for the first
        /// match. Any other name, including null, gives 0.
        /// </summary>
        private static int GetPortNumber(string portName)
        {
            if (portName == ResourceStringCache.GetResourceString(19359))
            {
                return 1;
            }

            if (portName == ResourceStringCache.GetResourceString(19330))
            {
                return 2;
            }

            if (portName == ResourceStringCache.GetResourceString(19337))
            {
                return 3;
            }

            if (portName == ResourceStringCache.GetResourceString(19340))
            {
                return 4;
            }

            return 0;
        }
    }
}
