/*
 * Plain TCP Modbus setup, exported as an IConnectionSetup, for ModbusTcpMasterConnectionDto. It
 * forwards its imports to the TCP base, binding the channel service to
 * ModbusChannelConfigurationService through the import attribute. The base's Ethernet device,
 * master and slave flow therefore runs unchanged, including global IO variables and parameter
 * configuration for each slave.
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
    class ModbusTcpConnectionSetup : ModbusTcpConnectionSetupBase<ModbusTcpMasterConnectionDto>
    {
        [ImportingConstructor]
        public ModbusTcpConnectionSetup(
            ILogService logService,
            ICodesysObjectManager codesysObjectManager,
            ICodesysProjectService projectService,
            IDutObjectGenerator dutObjectGenerator,
            [Import(typeof(ModbusChannelConfigurationService))] IChannelConfigurationService channelConfigurationService,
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
    }
}
