/*
 * Derives a single cyclic Modbus master channel from a connection's slots. Input and output struct
 * bits are summed separately, rounded up to 16-bit register counts, and paired with the DTO's read
 * and write offsets. The channel's access type is picked from which directions carry data. Any
 * connection that is not a ModbusMasterConnectionDto yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.CoDeSysPlugin.Contract.Connection;

namespace TelriRa.CoDeSysDeviceTypePlugin.Connections
{
    [Export]
    internal class ModbusChannelConfigurationProvider
    {
        private const int DefaultOffset = 0;
        private const int WordBitSize = 16;
        private const int ReadWriteMultipleRegisters = 23;
        private const int ReadInputRegisters = 4;

        private const string AccessRightSupported = "ReadWrite";

        public List<ChannelConfiguration> GetChannelConfigurations(ConnectionDto connectionDto)
        {
            var modbusConnectionDto = connectionDto as ModbusMasterConnectionDto;
            if (modbusConnectionDto == null)
                return new List<ChannelConfiguration>();

            // Input entries give the read length and output entries give the write length.
            var readLength = CalculateWords(connectionDto.Slots.ToList(), true);
            var writeLength = CalculateWords(connectionDto.Slots.ToList(), false);

            var readOffset = modbusConnectionDto.ReadOffset;
            var writeOffset = modbusConnectionDto.WriteOffset;

            var channelConfiguration = new ChannelConfiguration
            {
                Name = "Master Channel",
                AccessRight = AccessRightSupported,
                AccessType = GetAccessType(readLength, writeLength),
                Comment = string.Empty,
                CyclicTime = 0,
                ErrorHandling = true,
                ReadLength = readLength,
                ReadOffset = readOffset,
                WriteLength = writeLength,
                WriteOffset = writeOffset,
                Trigger = Trigger.Cycle
            };

            return new List<ChannelConfiguration> {channelConfiguration};
        }

        /// <summary>
        /// Only the nested entries of each matching top-level entry are summed. After each slot,
        /// the running total, not that slot's bits alone, is padded to a byte. For example, inputs
        /// of 12 and 4 bits give 12, padded to 16, then 20, padded to 24, which is ceil(24 / 16) =
        /// 2 words.
        /// </summary>
        private static int CalculateWords(List<Slot> slots, bool isInput)
        {
            var bits = 0;
            foreach (var slot in slots)
            {
                var structEntries = slot.StructDefinition.StructEntries
                    .Where(entry => entry.IsInput == isInput)
                    .SelectMany(entry => entry.StructEntries);

                foreach (var structEntry in structEntries)
                {
                    bits += structEntry.BitLen;
                }
                // Align to an 8-Bit border
                if (bits % 8 > 0)
                    bits += (8 - bits % 8);
            }
            return (int) Math.Ceiling((double) bits / WordBitSize);
        }

        /// <summary>
        /// Read-only data selects 4 and write-only data selects 16. Every other case, including no
        /// data in either direction, selects 23.
        /// </summary>
        private static int GetAccessType(int readLength, int writeLength)
        {
            // Defaults according to Modbus
            if (readLength > 0 && writeLength == 0)
                return ReadInputRegisters;
            if (readLength == 0 && writeLength > 0)
                return 16;
            return ReadWriteMultipleRegisters;
        }
    }
}
