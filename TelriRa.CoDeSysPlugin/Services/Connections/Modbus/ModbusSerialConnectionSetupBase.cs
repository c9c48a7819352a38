/*
 * Builds the serial Modbus device tree: for each distinct port, one COM port device, one serial
 * master beneath it, and one slave per connection. ConfigureConnections drives this after the
 * inherited step, grouping connections by Port and taking port and master settings from the first
 * connection of each group. Device infos are picked by level: Information for the COM port device
 * and Warning for the master. Port settings go through SetDeviceProperty, which fetches, changes
 * and commits the device once per parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using _3S.CoDeSys.DeviceObject;
using TelriRa.CoDeSysPlugin.CodesysObjects;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Services.Channels;
using TelriRa.CoDeSysPlugin.Services.Objects;
using TelriRa.CoDeSysPlugin.Services.Tasks;
using TelriRa.CoDeSysPlugin.Variables;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Services.Connections.Modbus
{
    internal abstract partial class ModbusSerialConnectionSetupBase<T> : ModbusConnectionSetupBase<T> where T : ModbusSerialMasterBaseConnectionDto
    {
        private readonly IObjectCreator m_ObjectCreator;
        private readonly ITaskService m_TaskService;

        protected ModbusSerialConnectionSetupBase(ILogService logService, ICodesysObjectManager codesysObjectManager, ICodesysProjectService codesysProjectService, IDutObjectGenerator dutObjectGenerator, IGlobalVariableService globalVariableService, IChannelConfigurationService channelConfigurationService, ICodesysParameterConfigurationService configurationService, ITaskService taskService, IObjectCreator objectCreator)
            : base(logService, codesysObjectManager, codesysProjectService, dutObjectGenerator, globalVariableService, channelConfigurationService, configurationService)
        {
            m_TaskService = taskService;
            m_ObjectCreator = objectCreator;
        }

        /// <summary>
        /// Port 3 yields ModbusComPortDeviceName followed by "3", so connections sharing a port
        /// resolve to the same COM port device name.
        /// </summary>
        private string GetComPortDeviceName(T connectionDto)
        {
            return $@"{CoDeSysProjectConstants.ModbusComPortDeviceName}{connectionDto.Port}";
        }

        /// <summary>
        /// Example: connections A and C on port 1 and B on port 2 form two groups, in order of
        /// first appearance. Port 1 gets one COM port device and one master from A's settings, then
        /// slaves A and C in name order. For each slave, global variables are added before the
        /// virtual channel and parameter step runs.
        /// </summary>
        protected override void ConfigureConnections(List<T> connectionDtos)
        {
            base.ConfigureConnections(connectionDtos);
            foreach (var comPortGroup in connectionDtos.GroupBy(x => x.Port))
            {
                var modbusComPortDeviceGuid = AddAndConfigureModbusComPort(comPortGroup.First());
                var modbusMasterDeviceGuid = AddAndConfigureModbusSerialMaster(modbusComPortDeviceGuid, comPortGroup.First());
                foreach (var connection in comPortGroup.OrderBy(x => x.Name))
                {
                    var modbusSlaveDeviceGuid = AddAndConfigureModbusSerialSlave(modbusMasterDeviceGuid, connection);
                    AddGlobalVariablesForIO(connection);
                    ConfigureModbusChannelSettingsAndIoMapping(connection, modbusSlaveDeviceGuid);
                }
            }
        }

        /// <summary>
        /// Returns the COM port device built from the first connection, not a master; First throws
        /// on an empty list.
        /// </summary>
        protected override Guid ConfigureMasterConnection(List<T> connections)
        {
            return AddAndConfigureModbusComPort(connections.First());
        }

        /// <summary>
        /// Does nothing: serial slaves are created in the port loop of ConfigureConnections.
        /// </summary>
        protected override void ConfigureSlaveConnection(T connection, Guid masterConnectionGuid)
        {
        }

        /// <summary>
        /// GetOrCreate finds or creates the device by its port-based name. Each setting is written
        /// on connector 1 under its own parameter id: Port, BaudRate, DataBits and StopBits as
        /// their text form, and Parity through GetCoDeSysParity.
        /// </summary>
        private Guid AddAndConfigureModbusComPort(T connectionDto)
        {
            var deviceName = GetComPortDeviceName(connectionDto);
            var modbusComPortDeviceGuid = m_ObjectCreator.GetOrCreate(deviceName, connectionDto.CoDeSysDeviceInfos.FirstOrDefault(c => c.Level == Level.Information));

            SetDeviceProperty(modbusComPortDeviceGuid, 9206L, $@"{connectionDto.Port}", 1);
            SetDeviceProperty(modbusComPortDeviceGuid, 9200L, $@"{connectionDto.BaudRate}", 1);
            SetDeviceProperty(modbusComPortDeviceGuid, 9203L, $@"{connectionDto.DataBits}", 1);
            SetDeviceProperty(modbusComPortDeviceGuid, 9204L, $@"{connectionDto.StopBits}", 1);
            SetDeviceProperty(modbusComPortDeviceGuid, 9202L, GetCoDeSysParity(connectionDto.Parity), 1);
            return modbusComPortDeviceGuid;
        }

        /// <summary>
        /// Maps Parity to a quoted string literal; Mark and Space have no case of their own and
        /// also give 'EVEN'.
        /// </summary>
        private string GetCoDeSysParity(Parity parity)
        {
            switch (parity)
            {
                case Parity.Even:
                    return @"'EVEN'";

                case Parity.Odd:
                    return @"'ODD'";

                case Parity.None:
                    return @"'NONE'";

                default:
                    return @"'EVEN'";
            }
        }

        /// <summary>
        /// Finds or creates the master under the COM port device, keyed by the first connection's
        /// GeneratedCoDeSysGuid with its Warning-level device info. It then attaches the RTU bus
        /// task through the task service inside an edit scope on that task.
        /// </summary>
        private Guid AddAndConfigureModbusSerialMaster(Guid modbusComPortDevice, T connectionDto)
        {
            var masterGuid = m_ObjectCreator.GetOrCreate(modbusComPortDevice, ((ConnectionDto)connectionDto).GeneratedCoDeSysGuid, CoDeSysProjectConstants.ModbusSerialMasterDeviceName, connectionDto.CoDeSysDeviceInfos.FirstOrDefault(c => c.Level == Level.Warning));
            using (var taskEditor = CodesysObjectManager.EditObject<_3S.CoDeSys.TaskConfig.ITaskObject>(CoDeSysProjectConstants.BusTaskRtuName))
            {
                m_TaskService.SetBusCycleTaskOnDevice(masterGuid, taskEditor.MetaObject);
            }
            return masterGuid;
        }

        /// <summary>
        /// Each call fetches the device for modification, sets one parameter on the chosen
        /// connector and commits, so the five port settings mean five fetch-and-commit rounds.
        /// </summary>
        private void SetDeviceProperty(Guid nodeGuid, long parameterId, string value, int connectorIndex = 0)
        {
            var metaObject = CodesysObjectManager.GetToModify(nodeGuid);
            if (metaObject != null)
            {
                var parameter = ((IDataElement)((IDeviceObject)metaObject.Object).Connectors[connectorIndex].HostParameterSet.GetParameter(parameterId));
                parameter.Value = value;
            }

            CodesysObjectManager.Commit(metaObject);
        }
    }
}
