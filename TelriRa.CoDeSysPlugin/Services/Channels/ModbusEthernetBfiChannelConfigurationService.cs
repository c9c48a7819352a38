/*
 * Handles channel configuration for Modbus TCP master BFI connections. It reuses the base class's
 * channel parameter layout, then maps the resulting input and output parameters onto BFI struct
 * entries under a global application variable.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace TelriRa.CoDeSysPlugin.Services.Channels
{
    [Export(typeof(IChannelConfigurationService))]
    [Export(typeof(ModbusEthernetBfiChannelConfigurationService))] // Only to satisfy (local) unit tests. NOTE We cannot remove the IChannelConfigurationService export
    internal class ModbusEthernetBfiChannelConfigurationService : ModbusChannelConfigurationServiceBase
    {
        /// <summary>
        /// MEF builds the service through this constructor and passes the shared I/O mapping
        /// service on to the base class.
        /// </summary>
        [ImportingConstructor]
        public ModbusEthernetBfiChannelConfigurationService(IIoMappingService ioMappingService) : base(ioMappingService)
        {
        }

        /// <summary>
        /// Builds a new array on each access. Only this exact DTO type is accepted by Supports.
        /// </summary>
        protected override Type[] SupportedTypes => new[] { typeof(ModbusTcpMasterBFIConnectionDto) };

        protected override void MapIOs(ConnectionDto connectionDto, IMetaObject slave)
        {
            // Uses connector 0, the same connector the base class writes channel parameters to.
            var parameters = ((IDeviceObject)slave.Object).Connectors[0].HostParameterSet.Cast<IParameter>();
            // The same source prefix is passed to both mapping calls: the application, then the
            // all-BFIs variable, then the connection name without its prefix, each followed by a
            // dot.
            string source = "Application." + CoDeSysProjectConstants.AllBfisVariableName + "." +
                CoDeSysProjectConstants.GetNameWithoutPrefix(connectionDto.Name) + ".";

            // Input parameters, in set order, are paired with struct entries marked IsInput. The
            // double cast throws InvalidCastException if the DTO is not a
            // ModbusTcpMasterBFIConnectionDto.
            IoMappingService.ConfigureIoMapping(source, parameters.Where(x => x.ChannelType == ChannelType.Input).Cast<IDataElement>().ToArray(),
                ((ModbusMasterConnectionDto)(ModbusTcpMasterBFIConnectionDto)connectionDto).StructDefinition.StructEntries.Where((entry) =>
                {
                    return entry.IsInput;
                }), 0);

            // Output parameters, including any trigger bits, go to the remaining entries. Both
            // calls pass 0 as the last argument.
            IoMappingService.ConfigureIoMapping(source, parameters.Where(x => x.ChannelType == ChannelType.Output).Cast<IDataElement>().ToArray(),
                ((ModbusMasterConnectionDto)(ModbusTcpMasterBFIConnectionDto)connectionDto).StructDefinition.StructEntries.Where((entry) =>
                {
                    return !entry.IsInput;
                }), 0);
        }
    }
}
