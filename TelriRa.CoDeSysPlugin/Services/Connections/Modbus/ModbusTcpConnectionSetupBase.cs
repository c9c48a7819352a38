/*
 * Builds the Modbus TCP device tree: an Ethernet device, a master beneath it, and one slave per
 * connection under the master. ConfigureMasterConnection builds the first two from the first
 * connection in the list and returns the master's Guid. ConfigureSlaveConnection receives that
 * Guid as the parent for each slave. Device infos and property DTOs are picked by level:
 * Information for the Ethernet device, Warning for the master, Success for the slave's device
 * info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.TaskConfig;
using TelriRa.CoDeSysPlugin.CodesysObjects;
using TelriRa.CoDeSysPlugin.Connection;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Services.Channels;
using TelriRa.CoDeSysPlugin.Services.Objects;
using TelriRa.CoDeSysPlugin.Services.Tasks;
using TelriRa.CoDeSysPlugin.Variables;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Services.Connections.Modbus
{
    abstract class ModbusTcpConnectionSetupBase<T> : ModbusConnectionSetupBase<T> where T : ModbusTcpMasterConnectionDto
    {
        protected readonly IObjectCreator ObjectCreator;
        private readonly ITaskService m_TaskService;

        protected ModbusTcpConnectionSetupBase(
            ILogService logService,
            ICodesysObjectManager codesysObjectManager,
            ICodesysProjectService projectService,
            IDutObjectGenerator dutObjectGenerator,
            IChannelConfigurationService channelConfigurationService,
            IGlobalVariableService globalVariableService,
            ICodesysParameterConfigurationService parameterConfigurationService,
            IObjectCreator objectCreator,
            ITaskService taskService) : base(
                logService,
                codesysObjectManager,
                projectService,
                dutObjectGenerator,
                globalVariableService, 
                channelConfigurationService,
                parameterConfigurationService)
        {
            ObjectCreator = objectCreator;
            m_TaskService = taskService;
        }

        protected override Guid ConfigureMasterConnection(List<T> connections)
        {
            return AddAndConfigureModbusEthernet(connections);
        }



        protected override void ConfigureSlaveConnection(T connection, Guid masterConnectionGuid)
        {
            AddAndConfigureModbusSlaveEthernet(connection, masterConnectionGuid);
        }

        /// <summary>
        /// Reads connectionDtos[0] directly, so an empty list throws ArgumentOutOfRangeException.
        /// The result is the master's Guid, not the Ethernet device's.
        /// </summary>
        protected Guid AddAndConfigureModbusEthernet(List<T> connectionDtos)
        {
            //All the connections contain should have the same parameters in regards to the master devices, so we just use the first one found.

            var modbusTcpMasterConnectionDto = connectionDtos[0];

            var ethernetDevice = AddAndConfigureModbusEthernet(modbusTcpMasterConnectionDto);

            var ethernetMaster = AddAndConfigureModbusEthernetMaster(ethernetDevice, modbusTcpMasterConnectionDto);

            return ethernetMaster;
        }

        /// <summary>
        /// Get the ModbusTcpDevice (parameters)
        /// </summary>
        private Guid AddAndConfigureModbusEthernet(ModbusTcpMasterConnectionDto connectionDto)
        {

            // Only Information-level property DTOs of the ModbusTcp protocol are written, on
            // connector 1. The master IP address is then written to parameter 0 of that same
            // connector inside an edit scope.
            var modbusEthernetGuid = ObjectCreator.GetOrCreate(CoDeSysProjectConstants.ModbusEthernetDeviceName, connectionDto.CoDeSysDeviceInfos.FirstOrDefault(c => c.Level == Level.Information));

            var parameters = connectionDto.PropertyDtos.OfType<CoDeSysDevicePropertyDto>().Where(x => x.Level == Level.Information && x.ProtocolType == ProtocolType.ModbusTcp);
            SetParametersToDevice(modbusEthernetGuid, parameters, 1);

            using (var modbusEthernetNode = CodesysObjectManager.EditObject<IDeviceObject>(modbusEthernetGuid))
            {
                SetDeviceIpAddress(modbusEthernetNode.MetaObject, connectionDto.MasterIpAddress, 1, 0L);
            }
            return modbusEthernetGuid;
        }

        private Guid AddAndConfigureModbusEthernetMaster(Guid ethernetDevice, T mainDto)
        {
            // The master is looked up or created with Guid.Empty as its identifier, while slaves
            // use each connection's GeneratedCoDeSysGuid.
            var modbusEthernetMasterGuid = ObjectCreator.GetOrCreate(ethernetDevice, Guid.Empty, CoDeSysProjectConstants.ModbusEthernetMasterDeviceName,
                mainDto.CoDeSysDeviceInfos.FirstOrDefault(c => c.Level == Level.Warning));

            // Warning-level ModbusTcp property DTOs go to connector 1 of the master; the TCP bus
            // task is then attached to it through the task service.
            var parameters = mainDto.PropertyDtos.OfType<CoDeSysDevicePropertyDto>().Where(x => x.Level == Level.Warning && x.ProtocolType == ProtocolType.ModbusTcp);
            SetParametersToDevice(modbusEthernetMasterGuid, parameters, 1);

            using (var taskEditor = CodesysObjectManager.EditObject<ITaskObject>(CoDeSysProjectConstants.BusTaskTcpName))
            {
                m_TaskService.SetBusCycleTaskOnDevice(modbusEthernetMasterGuid, taskEditor.MetaObject);
            }
            return modbusEthernetMasterGuid;
        }

        /// <summary>
        /// Order per slave: find or create it under the master with the Success-level info, map and
        /// rename it, set always-update mode, and write IP and station number. Then add global IO
        /// variables, then reset and reapply channel and parameter configuration through the
        /// virtual step.
        /// </summary>
        private void AddAndConfigureModbusSlaveEthernet(T modbusSerialMasterConnectionDto, Guid modbusMasterGuid)
        {
            var slaveName = ConcatNameFromDto(CoDeSysProjectConstants.ModbusEthernetSlaveDeviceName, modbusSerialMasterConnectionDto);
            var generatedGuid = modbusSerialMasterConnectionDto.GeneratedCoDeSysGuid;

            Guid slaveDeviceGuid = ObjectCreator.GetOrCreate(modbusMasterGuid, generatedGuid, slaveName,
                modbusSerialMasterConnectionDto.CoDeSysDeviceInfos.FirstOrDefault(c => c.Level == Level.Success), true);

            MapAndRenameDevice(slaveDeviceGuid, modbusSerialMasterConnectionDto, slaveName);
            SetAlwaysUpdateVariablesPropertyOnSubDevice(slaveDeviceGuid, AlwaysMappingMode.Always);
            SetModbusSlaveEthernetSettings(modbusSerialMasterConnectionDto, slaveDeviceGuid);
            AddGlobalVariablesForIO(modbusSerialMasterConnectionDto);
            ConfigureModbusChannelSettingsAndIoMapping(modbusSerialMasterConnectionDto, slaveDeviceGuid);
        }

        /// <summary>
        /// Writes on connector 0 inside one edit scope: the slave IP through SetDeviceIpAddress,
        /// which falls back to the fixed address on a value without four parts, and StationNumber
        /// to the station-number parameter.
        /// </summary>
        protected void SetModbusSlaveEthernetSettings(ModbusTcpMasterConnectionDto connectionDto, Guid slaveDeviceGuid)
        {
            using (var slaveNode = CodesysObjectManager.EditObject<IDeviceObject>(slaveDeviceGuid))
            {
                SetDeviceIpAddress(slaveNode.MetaObject, connectionDto.SlaveIpAddress, 0, ConnectionConstants.ParameterEthernetSlaveIpAddress);
                slaveNode.Object.Connectors[0].HostParameterSet.GetParameter(ConnectionConstants.ModbusStationNumber).Value = connectionDto.StationNumber;
            }
        }
    }

}
