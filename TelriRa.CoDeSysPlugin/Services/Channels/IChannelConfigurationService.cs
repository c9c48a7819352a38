/*
 * Contract for a channel configurator chosen by type through Supports. It sets up and clears the
 * channels of a Modbus slave from a master connection description, configures single parameter
 * channels in a host parameter set, and derives output and trigger parameter IDs from a channel
 * index.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.CoDeSysPlugin.Connection;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace TelriRa.CoDeSysPlugin.Services.Channels
{
    public interface IChannelConfigurationService
    {
        bool Supports(Type type);

        void ConfigureChannels(IMetaObject modbusSlave, ModbusMasterConnectionDto connectionDto);

        void ConfigureParameterChannelInit(long parameterId, string channelType, IParameterSet hostParameterSet, ModbusSlaveInitConfiguration initConfig);

        void ConfigureParameterChannel(IParameterSet hostParameterSet, ChannelConfiguration channelConfig, int channelIndex);

        long CalculateOutputParameterId(int channelIndex, long offset);

        long CalculateTriggerParameterId(int channelIndex);

        void ClearConfigurations(IMetaObject modbusSlave);
    }
}
