/*
 * Serial Modbus setup for BFI connections, exported as an IConnectionSetup and bound to the BFI
 * serial channel configuration service through its import attribute. It reuses the serial per-port
 * flow and changes two steps. After each slave's channel and parameter configuration, it creates a
 * BFI data type for that one connection. It adds no global IO variables.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.CoDeSysPlugin.CodesysObjects;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Services.Channels;
using TelriRa.CoDeSysPlugin.Services.Objects;
using TelriRa.CoDeSysPlugin.Services.Tasks;
using TelriRa.CoDeSysPlugin.Variables;

namespace TelriRa.CoDeSysPlugin.Services.Connections.Modbus
{
    [Export(typeof(IConnectionSetup))]
    class ModbusSerialBfiConnectionSetup : ModbusSerialConnectionSetupBase<ModbusSerialMasterBfiConnectionDto>
    {
        [ImportingConstructor]
        public ModbusSerialBfiConnectionSetup(
            ILogService logService,
            ICodesysObjectManager codesysObjectManager,
            ICodesysProjectService codesysProjectService,
            IDutObjectGenerator dutObjectGenerator,
            IGlobalVariableService globalVariableService,
            [Import(typeof(ModbusSerialBfiChannelConfigurationService))] IChannelConfigurationService channelConfigurationService,
            ICodesysParameterConfigurationService configurationService,
            ITaskService taskService,
            IObjectCreator objectCreator)
            : base(
                logService,
                codesysObjectManager,
                codesysProjectService,
                dutObjectGenerator,
                globalVariableService,
                channelConfigurationService,
                configurationService,
                taskService,
                objectCreator)
        {
        }
        /// <summary>
        /// Runs once per slave from the serial port loop, so SetupAndCreateBfiDut is called once
        /// per connection with a single-element list and the serial BFI struct name, after the
        /// inherited channel and parameter steps.
        /// </summary>
        protected override void ConfigureModbusChannelSettingsAndIoMapping(ModbusSerialMasterBfiConnectionDto connectionDto, System.Guid modbusSlaveGuid)
        {
            base.ConfigureModbusChannelSettingsAndIoMapping(connectionDto, modbusSlaveGuid);
            SetupAndCreateBfiDut(new List<ConnectionDto> { connectionDto }, CoDeSysProjectConstants.BfiModbusSerialStructName);
        }
        protected override void AddGlobalVariablesForIO(ModbusSerialMasterBfiConnectionDto dto)
        {
            //No need for this in BFI Modbus connections.
        }
    }
}
