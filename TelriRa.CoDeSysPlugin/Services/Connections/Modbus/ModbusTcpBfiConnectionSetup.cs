/*
 * TCP Modbus setup for BFI connections, exported as an IConnectionSetup with the Ethernet BFI
 * channel service bound through its import attribute. Before the inherited connection flow runs,
 * it creates one BFI data type covering every connection in the list. The master side is the same
 * Ethernet device and master chain as in the TCP base. Each slave goes through its own method,
 * which sets up the slave and its channels but adds no global variables and calls no parameter
 * configuration.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using _3S.CoDeSys.DeviceObject;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Services.Channels;
using TelriRa.CoDeSysPlugin.Services.Objects;
using TelriRa.CoDeSysPlugin.Services.Tasks;
using TelriRa.CoDeSysPlugin.Variables;
using TelriRa.CoDeSysPlugin.CodesysObjects;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Services.Connections.Modbus
{
    [Export(typeof(IConnectionSetup))]
    class ModbusTcpBfiConnectionSetup : ModbusTcpConnectionSetupBase<ModbusTcpMasterBFIConnectionDto>
    {
        [ImportingConstructor]
        public ModbusTcpBfiConnectionSetup(
            ILogService logService,
            ICodesysObjectManager codesysObjectManager,
            ICodesysProjectService projectService,
            IDutObjectGenerator dutObjectGenerator,
            [Import(typeof(ModbusEthernetBfiChannelConfigurationService))] IChannelConfigurationService channelConfigurationService,
            IGlobalVariableService globalVariableService,
            IObjectCreator objectCreator,
            ICodesysParameterConfigurationService parameterConfigurationService,
            ITaskService taskService)
            : base(
                logService,
                codesysObjectManager,
                projectService,
                dutObjectGenerator,
                channelConfigurationService,
                globalVariableService,
                parameterConfigurationService,
                objectCreator,
                taskService)
        {
        }

        /// <summary>
        /// The data type is built first, from the whole list, so it exists before any slave is
        /// added; the serial BFI setup instead builds one per connection after its channels.
        /// </summary>
        protected override void ConfigureConnections(List<ModbusTcpMasterBFIConnectionDto> connectionDtos)
        {
            SetupAndCreateBfiDut(connectionDtos, CoDeSysProjectConstants.BfiStructName);
            base.ConfigureConnections(connectionDtos);
        }

        /// <summary>
        /// Same chain as the TCP base: the Ethernet device from the first connection, then the
        /// master under it, returning the master's Guid.
        /// </summary>
        protected override Guid ConfigureMasterConnection(List<ModbusTcpMasterBFIConnectionDto> connections)
        {
            return AddAndConfigureModbusEthernet(connections);
        }

        protected override void ConfigureSlaveConnection(ModbusTcpMasterBFIConnectionDto connection, Guid masterConnectionGuid)
        {
            AddAndConfigureModbusBfiSlaveEthernet(connection, masterConnectionGuid);
        }

        /// <summary>
        /// Finds or creates the slave under the master, keyed by the connection's
        /// GeneratedCoDeSysGuid and using its Success-level device info. It then maps and renames
        /// the slave, writes its IP address and station number, and sets always-update mode.
        /// Channels are cleared and rebuilt only when GenerateIoMapping is set, as in the base
        /// step, but the parameter configuration service is not called here.
        /// </summary>
        private void AddAndConfigureModbusBfiSlaveEthernet(ModbusTcpMasterConnectionDto modbusTcpMasterConnectionDto, Guid modbusMasterGuid)
        {
            var slaveName = ConcatNameFromDto(CoDeSysProjectConstants.ModbusEthernetSlaveDeviceName, modbusTcpMasterConnectionDto);
            var generatedGuid = modbusTcpMasterConnectionDto.GeneratedCoDeSysGuid;

            Guid slaveDeviceGuid = ObjectCreator.GetOrCreate(modbusMasterGuid, generatedGuid, slaveName
                , modbusTcpMasterConnectionDto.CoDeSysDeviceInfos
                .FirstOrDefault(c => c.Level == Level.Success), true);

            MapAndRenameDevice(slaveDeviceGuid, modbusTcpMasterConnectionDto, slaveName);
            SetModbusSlaveEthernetSettings(modbusTcpMasterConnectionDto, slaveDeviceGuid);
            SetAlwaysUpdateVariablesPropertyOnSubDevice(slaveDeviceGuid, AlwaysMappingMode.Always);

            using (var slaveEditor = CodesysObjectManager.EditObject<IDeviceObject>(slaveDeviceGuid))
            {
                ChannelConfigurationService.ClearConfigurations(slaveEditor.MetaObject);
                if (modbusTcpMasterConnectionDto.GenerateIoMapping)
                {
                    ChannelConfigurationService.ConfigureChannels(slaveEditor.MetaObject, modbusTcpMasterConnectionDto);
                }
            }
        }
    }
}
