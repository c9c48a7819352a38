/*
 * Maps the slots of Modbus serial and TCP master connections onto the input and output channels of
 * a slave device, using the host parameter set of its first connector. Inputs and outputs are
 * mapped in separate passes, and each pass keeps its own bit offset starting at zero. Each pass
 * takes the first parameter of the matching channel type and walks the slots in order. For every
 * slot it passes the slot's nested entries of that direction to the IO mapping service at the
 * running offset. It then pads the offset to a 16-bit boundary for holding-register slots, or an
 * 8-bit boundary otherwise, so the next slot starts aligned.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using _3S.CoDeSys.DeviceObject;
using TelriRa.CoDeSysPlugin.Contract.Connection;

namespace TelriRa.CoDeSysPlugin.Services.Channels
{
    [Export(typeof(IChannelConfigurationService))]
    [Export(typeof(ModbusChannelConfigurationService))]
    internal class ModbusChannelConfigurationService : ModbusChannelConfigurationServiceBase
    {
        private const int NumberOfBitsPerByte = 8;
        private const int NumberOfBitsPerWord = 16;

        [ImportingConstructor]
        public ModbusChannelConfigurationService(IIoMappingService ioMappingService)
            : base(ioMappingService)
        {

        }

        protected override Type[] SupportedTypes => new []
        {
            typeof(ModbusSerialMasterConnectionDto),
            typeof(ModbusTcpMasterConnectionDto)
        };


        protected override void MapIOs(ConnectionDto connectionDto, _3S.CoDeSys.Core.Objects.IMetaObject slave)
        {
            var hostParameterSet = ((IDeviceObject)slave.Object).Connectors[0].HostParameterSet;
            MapIOs(connectionDto, entry => entry.IsInput, hostParameterSet, ChannelType.Input);
            MapIOs(connectionDto, entry => !entry.IsInput, hostParameterSet, ChannelType.Output);
        }

        /// <summary>
        /// Returns the special offset only for a read-only connection (some read length, zero write
        /// length); every other combination, including both zero, gives 0.
        /// </summary>
        protected override int GetChannelParameterIdOffset(int readLength, int writeLength)
        {
            if (readLength > 0 && writeLength == 0)
                return unchecked((int)0xFFFF0000);
            return 0;
        }

        private void MapIOs(ConnectionDto connectionDto, Func<SlotStructEntry, bool> isOfInputType, IParameterSet hostParameterSet, ChannelType channelType)
        {
            // A direction with no entries in any slot leaves the mapping untouched.
            if (!connectionDto.Slots.Any(x => x.StructDefinition.StructEntries.Any(isOfInputType)))
            {
                //No slot contains any variables
                return;
            }

            int ioMappingIndex = 0;

            // Only the first parameter of this channel type is used; its sub-elements are the
            // targets handed to the mapping service.
            var dataElement = hostParameterSet
                .Cast<IParameter>()
                .Where(x => x.ChannelType == channelType)
                .Cast<IDataElement>()
                .FirstOrDefault();

            if (dataElement == null)
                return;

            foreach (var slot in connectionDto.Slots)
            {
                // A trailing dot is added only when the slot has a struct name, e.g.
                // "Application.Conn.Slot1." versus "Application.Conn.Slot1".
                var pathToIoVariable = $"Application.{CoDeSysProjectConstants.GetNameWithoutPrefix(connectionDto.Name)}.{slot.Name}" + (string.IsNullOrEmpty(slot.StructName) ? string.Empty : ".");
                IoMappingService.ConfigureIoMapping(
                    pathToIoVariable,
                    dataElement.SubElements.Cast<IDataElement>().ToArray(),
                    slot.StructDefinition.StructEntries.Where(isOfInputType).SelectMany(x => x.StructEntries),
                    ioMappingIndex);

                // Advances by the summed bit length of exactly the entries just mapped, e.g. three
                // 1-bit entries from 0 give 3.
                ioMappingIndex += slot.StructDefinition.StructEntries.Where(isOfInputType).SelectMany(x => x.StructEntries).Sum(x => x.BitLen);
                ioMappingIndex = AlignOffset(slot.Type, ioMappingIndex);
            }
        }

        /// <summary>
        /// Rounds up to the next multiple, and leaves already-aligned offsets as they are: 3
        /// becomes 16 for a holding slot or 8 otherwise, and 16 stays 16.
        /// </summary>
        private static int AlignOffset(SlotType slotType, int offset)
        {
            if (slotType == SlotType.ModbusInputHolding ||
                slotType == SlotType.ModbusOutputHolding)
            {
                offset += offset % NumberOfBitsPerWord == 0 ? 0 : NumberOfBitsPerWord - offset % NumberOfBitsPerWord;
            }
            else
            {
                offset += offset % NumberOfBitsPerByte == 0 ? 0 : NumberOfBitsPerByte - (offset % NumberOfBitsPerByte);
            }

            return offset;
        }

    }
}
