/*
 * Shared base for Modbus connection setup, generic over the connection DTO type. It provides a
 * naming helper and a step that resets and reapplies a slave device's channel and parameter
 * configuration. It also provides a helper that writes an IPv4 address into a device parameter as
 * a four-element array. The serial and TCP bases build on it and call the reset step after each
 * slave device has been created.
 */
using System;
using _3S.CoDeSys.DeviceObject;
using TelriRa.CoDeSysPlugin.CodesysObjects;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Services.Channels;
using TelriRa.CoDeSysPlugin.Services.Objects;
using TelriRa.CoDeSysPlugin.Variables;
using log4net;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Services.Connections.Modbus
{
    internal abstract class ModbusConnectionSetupBase<T> : ConnectionSetupBase<T> where T : ModbusMasterConnectionDto
    {
        protected readonly IChannelConfigurationService ChannelConfigurationService;
        private readonly ICodesysParameterConfigurationService m_ParameterConfigurationService;

        protected ModbusConnectionSetupBase(ILogService logService, ICodesysObjectManager codesysObjectManager, ICodesysProjectService projectService,
            IDutObjectGenerator dutObjectGenerator, IGlobalVariableService globalVariableService, IChannelConfigurationService channelConfigurationService, ICodesysParameterConfigurationService parameterConfigurationService)
           : base(logService, codesysObjectManager, projectService, dutObjectGenerator, globalVariableService)
        {
            ChannelConfigurationService = channelConfigurationService;
            m_ParameterConfigurationService = parameterConfigurationService;
        }

        /// <summary>
        /// Builds a device name from deviceName, an underscore, and the connection name passed
        /// through GetNameWithoutPrefix; for a device name D and a stripped name Pump the result is
        /// D_Pump.
        /// </summary>
        protected string ConcatNameFromDto(string deviceName, ConnectionDto connection)
        {
            var codeSysName = CoDeSysProjectConstants.GetNameWithoutPrefix(connection.Name);
            return deviceName + '_' + codeSysName;
        }

        /// <summary>
        /// Channel settings are cleared and, only when GenerateIoMapping is set, rebuilt inside one
        /// edit scope on the slave, so a rerun starts from an empty channel list. After that scope
        /// is disposed, the parameter configuration is cleared and reapplied whether or not IO
        /// mapping is generated. The method is virtual so a setup can add steps after it.
        /// </summary>
        protected virtual void ConfigureModbusChannelSettingsAndIoMapping(T connectionDto, Guid modbusSlaveGuid)
        {
            LogService.LogUser($@"Configuring channel settings and IO mapping for {connectionDto.Name}");
            using (var modbusSlaveNode = CodesysObjectManager.EditObject<IDeviceObject>(modbusSlaveGuid))
            {
                ChannelConfigurationService.ClearConfigurations(modbusSlaveNode.MetaObject);
                if (connectionDto.GenerateIoMapping)
                {
                    ChannelConfigurationService.ConfigureChannels(modbusSlaveNode.MetaObject, connectionDto);
                }
            }

            m_ParameterConfigurationService.ClearConfigurations(modbusSlaveGuid);
            m_ParameterConfigurationService.Configure(modbusSlaveGuid, connectionDto);
        }

        protected void SetDeviceIpAddress(_3S.CoDeSys.Core.Objects.IMetaObject metaObject, string ipAddress, int connectorIndex, long ipAddressParameterId)
        {
            var ipAddressParameter = (IDataElement)((IDeviceObject)metaObject.Object).Connectors[connectorIndex].HostParameterSet
                .GetParameter(ipAddressParameterId);
            var ipBytes = string.IsNullOrEmpty(ipAddress) ? Array.Empty<string>() : ipAddress.Split('.');
            if (ipBytes.Length == 4)
            {
                ipAddressParameter.Value = $@"[{ipBytes[0]}, {ipBytes[1]}, {ipBytes[2]}, {ipBytes[3]}]";
            }
            else
            {
                ipAddressParameter.Value = $@"[192, 168, 0, 1]";
                LogService.LogUser($@"Could not parse ip address {ipAddress} and it will be reset to 192.168.0.1");
            }

        }
    }

}
