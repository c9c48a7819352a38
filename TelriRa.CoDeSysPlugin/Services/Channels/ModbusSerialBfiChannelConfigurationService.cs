/*
 * Maps a Modbus serial BFI master connection in a single call. All parameters of the slave's first
 * connector that carry a channel, input and output together, receive the connection's struct
 * entries starting at bit 0.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using TelriRa.CoDeSysPlugin.Contract.Connection;

namespace TelriRa.CoDeSysPlugin.Services.Channels
{
    [Export(typeof(IChannelConfigurationService))]
    [Export(typeof(ModbusSerialBfiChannelConfigurationService))]
    internal class ModbusSerialBfiChannelConfigurationService : ModbusChannelConfigurationServiceBase
    {
        [ImportingConstructor]
        public ModbusSerialBfiChannelConfigurationService(IIoMappingService ioMappingService)
            : base(ioMappingService)
        {
        }

        protected override Type[] SupportedTypes => new[]
       {
            typeof(ModbusSerialMasterBfiConnectionDto)
        };

        protected override void MapIOs(ConnectionDto connectionDto, IMetaObject slave)
        {
            var hostParameterSet = ((IDeviceObject)slave.Object).Connectors[0].HostParameterSet;
            // The variable path nests the connection under the shared BFI variable, mirroring the
            // struct lines that SetupAndCreateBfiDut adds to the shared BFI struct.
            var pathToIoVariable = $"Application.{CoDeSysProjectConstants.AllBfisVariableName}.{CoDeSysProjectConstants.GetNameWithoutPrefix(connectionDto.Name)}.";

            IoMappingService.ConfigureIoMapping(
                 pathToIoVariable,
                 hostParameterSet.Cast<IParameter>().Where(x => x.ChannelType != ChannelType.None).Cast<IDataElement>().ToArray(),
                 ((ModbusMasterConnectionDto)connectionDto).StructDefinition.StructEntries,
                 0);
        }
    }
}
