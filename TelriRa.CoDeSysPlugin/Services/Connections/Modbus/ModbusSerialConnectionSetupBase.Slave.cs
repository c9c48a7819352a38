/*
 * Adds the Modbus serial slave device under a master, or reuses it. It then maps and renames the
 * slave, sets its variable update mode to always, writes the DTO's station number and returns the
 * slave's GUID.
 */
using System;
using System.Linq;
using _3S.CoDeSys.DeviceObject;
using TelriRa.CoDeSysPlugin.Connection;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Services.Connections.Modbus
{
    internal abstract partial class ModbusSerialConnectionSetupBase<T>
    {
        private Guid AddAndConfigureModbusSerialSlave(Guid modbusMasterGuid, T connectionDto)
        {
            var slaveName = ConcatNameFromDto(CoDeSysProjectConstants.ModbusComPortSlaveDeviceName, connectionDto);
            // GetOrCreate gets the DTO's generated GUID and the first device info at success
            // level, or the default when none is at that level.
            var slaveDeviceGuid = m_ObjectCreator.GetOrCreate(modbusMasterGuid, connectionDto.GeneratedCoDeSysGuid, slaveName,
                connectionDto.CoDeSysDeviceInfos.FirstOrDefault(c => c.Level == Level.Success), true);

            MapAndRenameDevice(slaveDeviceGuid, connectionDto, slaveName);
            SetAlwaysUpdateVariablesPropertyOnSubDevice(slaveDeviceGuid, AlwaysMappingMode.Always);
            SetDeviceProperty(slaveDeviceGuid, ConnectionConstants.ModbusStationNumber, connectionDto.StationNumber);
            return slaveDeviceGuid;
        }
    }
}
