/*
 * Plain serial Modbus setup, exported as an IConnectionSetup, for ModbusSerialMasterConnectionDto.
 * It adds no behavior of its own: the constructor forwards its imports to the serial base, with
 * the channel service bound to ModbusChannelConfigurationService through the import attribute. The
 * base's per-port flow therefore runs unchanged, including global IO variables for each slave.
 */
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
    class ModbusSerialConnectionSetup : ModbusSerialConnectionSetupBase<ModbusSerialMasterConnectionDto>
    {
        [ImportingConstructor]
        public ModbusSerialConnectionSetup(
            ILogService logService,
            ICodesysObjectManager codesysObjectManager,
            ICodesysProjectService codesysProjectService,
            IDutObjectGenerator dutObjectGenerator,
            [Import(typeof(ModbusChannelConfigurationService))] IChannelConfigurationService channelConfigurationService,
            IGlobalVariableService globalVariableService,
            ICodesysParameterConfigurationService parameterConfigurationService,
            ITaskService taskService,
            IObjectCreator objectCreator)
            : base(
                logService,
                codesysObjectManager,
                codesysProjectService,
                dutObjectGenerator,
                globalVariableService,
                channelConfigurationService,
                parameterConfigurationService,
                taskService,
                objectCreator)
        {
        }
    }
}
