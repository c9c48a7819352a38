/*
 * Writes Modbus slave channel definitions into the host parameter set of a CODESYS device's first
 * connector, and removes them again. ConfigureChannels first clears the shared input mapping
 * parameters. Then, in list order, it adds for each channel a packed channel parameter, input and
 * output WORD array parameters and an optional trigger bit. Each ID is built from a base plus the
 * channel index shifted left by 24 bits, plus the register offset for the arrays. Finally it
 * passes the connection to the subclass's MapIOs. Subclasses supply the accepted connection types,
 * the I/O mapping and an optional input ID offset.
 */
using System;
using System.Globalization;
using System.Linq;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace TelriRa.CoDeSysPlugin.Services.Channels
{
    internal abstract class ModbusChannelConfigurationServiceBase : IChannelConfigurationService
    {
        /// <summary>
        /// Base ID for trigger bits. The channel index shifted left by 24 bits is added to it, with
        /// no register offset.
        /// </summary>
        private const int ParameterIdTrigger = 0x0120_0001;

        /// <summary>
        /// Base ID for input arrays. The subclass offset, the shifted channel index and the read
        /// offset are added to it.
        /// </summary>
        private const int ParameterIdChannelInput = 0x0144_0000;

        /// <summary>
        /// Base ID for output arrays. The shifted channel index and the write offset are added to
        /// it.
        /// </summary>
        private const int ParameterIdChannelOutput = 0x0184_0000;

        /// <summary>
        /// Positions of the eight sub-elements written into a packed channel parameter. The two
        /// internal constants can also be used by other classes in the assembly.
        /// </summary>
        internal const int ModbusSlaveChannelAccessType = 0;
        private const int ModbusSlaveChannelReadOffset = 1;
        private const int ModbusSlaveChannelReadLength = 2;
        private const int ModbusSlaveChannelWriteOffset = 3;
        private const int ModbusSlaveChannelWriteLength = 4;
        internal const int ModbusSlaveChannelTrigger = 5;
        private const int ModbusSlaveChannelCyclicTime = 6;
        private const int ModbusSlaveChannelErrorHandling = 7;
        /// <summary>
        /// Positions of the four sub-elements of an init parameter. They reuse indices 0 to 3
        /// independently of the packed channel layout.
        /// </summary>
        private const int ModbusSlaveChannelInitAccessType = 0;
        private const int ModbusSlaveChannelInitWriteOffset = 1;
        private const int ModbusSlaveChannelInitDefaultValue = 2;
        private const int ModbusSlaveChannelInitLength = 3;

        /// <summary>
        /// Every parameter read or written here belongs to the first connector of the slave device.
        /// </summary>
        private const int ConnectorIndex = 0;

        protected readonly IIoMappingService IoMappingService;

        protected ModbusChannelConfigurationServiceBase(IIoMappingService ioMappingService)
        {
            IoMappingService = ioMappingService;
        }

        /// <summary>
        /// Supports compares these Type objects exactly, so a type derived from a listed type does
        /// not match.
        /// </summary>
        protected abstract Type[] SupportedTypes { get; }

        /// <summary>
        /// Called last by ConfigureChannels, after all channel parameters exist, so the subclass
        /// can find the I/O parameters in the set.
        /// </summary>
        protected abstract void MapIOs(ConnectionDto connectionDto, IMetaObject slave);

        /// <summary>
        /// Added to the input ID base both when building input IDs and when clearing them. The base
        /// returns 0, so both clearing calls then target the same ID.
        /// </summary>
        protected virtual int GetChannelParameterIdOffset(int readLength, int writeLength)
        {
            return 0;
        }

        public bool Supports(Type type)
        {
            return SupportedTypes.Contains(type);
        }

        public void ConfigureChannels(IMetaObject modbusSlave, ModbusMasterConnectionDto modbusMasterConnectionDto)
        {
            // Casts the slave's object to IDeviceObject, so a non-device object throws
            // InvalidCastException.
            var hostParameterSet = ((IDeviceObject)modbusSlave.Object).Connectors[ConnectorIndex].HostParameterSet;
            var destinationDevices = modbusMasterConnectionDto.StructDefinition.Channels;

            // Mapping parameters are cleared only when at least one channel is supplied. With an
            // empty list nothing is removed or added, but MapIOs still runs.
            if (destinationDevices.Any())
            {
                ClearMappingConfigurations(hostParameterSet);
            }

            for (int i = 0; i < destinationDevices.Count; i++)
            {
                var channel = destinationDevices[i];
                // The loop index becomes the channel index, so list order decides every ID. For
                // example, the third channel (index 2) gets its packed parameter at 17825792 +
                // 33554432.
                ConfigureParameterChannel(hostParameterSet, channel, i);
            }

            MapIOs(modbusMasterConnectionDto, modbusSlave);
        }

        public void ClearConfigurations(IMetaObject modbusSlave)
        {
            var hostParameterSet = ((IDeviceObject)modbusSlave.Object).Connectors[ConnectorIndex].HostParameterSet;
            // Works on a snapshot list, so removing parameters from the set inside the loop does
            // not disturb the iteration.
            var parameters = hostParameterSet.Cast<IParameter>().ToList();
            // Selects packed channel parameters: no channel type, an ID at or above the
            // packed-channel base used in ConfigureParameterChannel, and at least seven
            // sub-elements.
            var modbusSlaveChannels = parameters.Where(x =>
                x.ChannelType == ChannelType.None
                && x.Id >= 17825792L
                && x.SubElements.Count >= 7);

            // I/O parameters are tied to a channel only by its visible name, so this removes its
            // array and trigger parameters together with any other input or output parameter that
            // has that name.
            foreach (var parameter in modbusSlaveChannels.ToList())
            {
                // Find sub-parameters
                var channelParameters = parameters.Where(parm => parm.VisibleName == parameter.VisibleName &&
                                                                 (parm.ChannelType == ChannelType.Input ||
                                                                  parm.ChannelType == ChannelType.Output)).ToList();

                hostParameterSet.RemoveParameter(parameter.Id);
                channelParameters.ForEach(x =>
                {
                    hostParameterSet.RemoveParameter(x.Id);
                });
            }

            // Runs even when no channel parameter was found, so the shared input mapping IDs are
            // always cleared.
            ClearMappingConfigurations(hostParameterSet);
        }

        public void ConfigureParameterChannelInit(long parameterId, string channelType, IParameterSet hostParameterSet, ModbusSlaveInitConfiguration initConfig)
        {
            hostParameterSet.RemoveParameter(parameterId);
            // The access right string must name an AccessRight member, otherwise Enum.Parse
            // throws. Read and write access both get this value.
            AccessRight accessRight = (AccessRight)Enum.Parse(typeof(AccessRight), initConfig.AccessRight);
            // The visible name shows the write offset in IEC hex notation and then in decimal; for
            // example, WriteOffset 26 gives "16#1A (=26)".
            IParameter parameter = hostParameterSet.AddParameter(parameterId, string.Format("16#{0:X} (={1})", initConfig.WriteOffset, initConfig.WriteOffset), accessRight, accessRight, ChannelType.None, channelType);
            parameter.UserComment = initConfig.Comment;
            // Values are stored as invariant-culture strings, so they do not depend on the user's
            // culture settings.
            parameter.SubElements[ModbusSlaveChannelInitAccessType].Value = initConfig.AccessType.ToString(CultureInfo.InvariantCulture);
            parameter.SubElements[ModbusSlaveChannelInitWriteOffset].Value = initConfig.WriteOffset.ToString(CultureInfo.InvariantCulture);
            parameter.SubElements[ModbusSlaveChannelInitDefaultValue].Value = initConfig.DefaultValue.ToString(CultureInfo.InvariantCulture);
            parameter.SubElements[ModbusSlaveChannelInitLength].Value = initConfig.Length.ToString(CultureInfo.InvariantCulture);
        }

        private void ClearMappingConfigurations(IParameterSet hostParameterSet)
        {
            // Removes the input IDs for channel index 0 at register offset 0 under the hook's
            // read-only (1, 0) and read-write (1, 1) layouts. Input IDs of other channels are not
            // touched here.
            RemoveParameterIfExists(hostParameterSet, ParameterIdChannelInput + GetChannelParameterIdOffset(1, 0));
            RemoveParameterIfExists(hostParameterSet, ParameterIdChannelInput + GetChannelParameterIdOffset(1, 1));
        }

        public long CalculateOutputParameterId(int channelIndex, long offset)
        {
            return CalculateParameterId(ParameterIdChannelOutput, channelIndex, offset);
        }

        public long CalculateTriggerParameterId(int channelIndex)
        {
            // Shift binds looser than multiplication, so this is channelIndex << 24; for example,
            // index 2 gives 0x0120_0001 + 0x0200_0000 = 0x0320_0001.
            return ParameterIdTrigger + (channelIndex << 8 * 3);
        }

        public void ConfigureParameterChannel(IParameterSet hostParameterSet, ChannelConfiguration channelConfig, int channelIndex)
        {
            // The packed parameter sits at the packed-channel base plus the shifted index; this
            // base is also the lower bound that ClearConfigurations filters on.
            ConfigureParameterChannel(17825792 + (channelIndex << 8 * 3), "localTypes:CHANNEL_PACKED", hostParameterSet, channelConfig);

            // For example, index 1 with the base offset 0 and ReadOffset 4 gives 0x0144_0000 +
            // 0x0100_0000 + 4 = 0x0244_0004.
            long readParameterId = CalculateParameterId(ParameterIdChannelInput + GetChannelParameterIdOffset(channelConfig.ReadLength, channelConfig.WriteLength), channelIndex, channelConfig.ReadOffset);
            long writeParameterId = CalculateOutputParameterId(channelIndex, channelConfig.WriteOffset);
            // A zero length removes the array parameter at that ID instead of adding one.
            ConfigureChannelArraySettings(readParameterId, hostParameterSet, channelConfig.Name, ChannelType.Input, channelConfig.ReadLength);
            ConfigureChannelArraySettings(writeParameterId, hostParameterSet, channelConfig.Name, ChannelType.Output, channelConfig.WriteLength);

            // Only a rising-edge trigger adds the BIT output. With any other trigger nothing is
            // done at the trigger ID.
            if (channelConfig.Trigger == Trigger.RisingEdge)
            {
                long parameterId = CalculateTriggerParameterId(channelIndex);
                ConfigureVariableParameter(parameterId, hostParameterSet, channelConfig.Name, ChannelType.Output, "std:BIT");
            }
        }

        private static void ConfigureParameterChannel(long parameterId, string channelType, IParameterSet hostParameterSet, ChannelConfiguration channelConfig)
        {
            hostParameterSet.RemoveParameter(parameterId);
            AccessRight accessRight = (AccessRight)Enum.Parse(typeof(AccessRight), channelConfig.AccessRight);
            IParameter parameter = hostParameterSet.AddParameter(parameterId, channelConfig.Name, accessRight, accessRight, ChannelType.None, channelType);
            parameter.SubElements[ModbusSlaveChannelAccessType].Value = channelConfig.AccessType.ToString(CultureInfo.InvariantCulture);
            parameter.SubElements[ModbusSlaveChannelReadOffset].Value = channelConfig.ReadOffset.ToString(CultureInfo.InvariantCulture);
            parameter.SubElements[ModbusSlaveChannelReadLength].Value = channelConfig.ReadLength.ToString(CultureInfo.InvariantCulture);
            parameter.SubElements[ModbusSlaveChannelWriteOffset].Value = channelConfig.WriteOffset.ToString(CultureInfo.InvariantCulture);
            parameter.SubElements[ModbusSlaveChannelWriteLength].Value = channelConfig.WriteLength.ToString(CultureInfo.InvariantCulture);
            // The trigger is stored as its numeric enum value rather than its name. Error handling
            // is formatted and then lowercased.
            parameter.SubElements[ModbusSlaveChannelTrigger].Value = ((int)channelConfig.Trigger).ToString(CultureInfo.InvariantCulture);
            parameter.SubElements[ModbusSlaveChannelCyclicTime].Value = channelConfig.CyclicTime.ToString(CultureInfo.InvariantCulture);
            parameter.SubElements[ModbusSlaveChannelErrorHandling].Value = channelConfig.ErrorHandling.ToString(CultureInfo.InvariantCulture).ToLower();
            parameter.UserComment = channelConfig.Comment;
        }

        private void ConfigureChannelArraySettings(long parameterId, IParameterSet hostParameterSet, string channelConfigName, ChannelType channelType, int arrayLength)
        {
            if (arrayLength == 0)
            {
                RemoveParameterIfExists(hostParameterSet, parameterId);
                return;
            }

            // For example, arrayLength 4 gives "std:ARRAY[0..3] OF WORD".
            ConfigureVariableParameter(parameterId, hostParameterSet, channelConfigName, channelType, $"std:ARRAY[0..{arrayLength - 1}] OF WORD");
        }

        private void ConfigureVariableParameter(long parameterId, IParameterSet hostParameterSet, string parameterName, ChannelType channelType, string typeText)
        {
            // Remove then add, so the ID ends up with exactly this name, channel type, type text
            // and ReadWrite rights.
            RemoveParameterIfExists(hostParameterSet, parameterId);
            hostParameterSet.AddParameter(parameterId, parameterName, AccessRight.ReadWrite, AccessRight.ReadWrite, channelType, typeText);
        }

        private static long CalculateParameterId(int channelParameterId, int channelIndex, long offset)
        {
            // For example, the output base with index 0 and offset 10 gives 0x0184_0000 + 0 + 10 =
            // 0x0184_000A.
            return channelParameterId + (channelIndex << 8 * 3) + offset;
        }

        private static void RemoveParameterIfExists(IParameterSet hostParameterSet, long parameterId)
        {
            // Absent IDs are skipped rather than passed to RemoveParameter.
            if (hostParameterSet.Contains(parameterId))
            {
                hostParameterSet.RemoveParameter(parameterId);
            }
        }
    }
}
