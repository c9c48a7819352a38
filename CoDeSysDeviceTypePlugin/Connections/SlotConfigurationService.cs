/*
 * Turns the portal's IO slot objects into contract Slot entries on a connection DTO for one
 * protocol, and turns Modbus init properties into ModbusSlaveInitInfo records. SetupSlots walks
 * the slots, maps each slot type through the SlotTypes table and picks a CoDeSys device info by
 * connection kind. For each slot that has a device info, it collects the description files, builds
 * the slot and fills in its Modbus init infos. Those infos come from CreateModbusSlaveInitInfos,
 * which parses numeric strings through AsULongOrDefault. A value that fails to parse is reported
 * to the message service and becomes zero instead of stopping the run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Api.Connections;
using TelriRa.CoDeSysDeviceTypePlugin.Texts;
using TelriRa.Common.Messages;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using Portal.Api.Contract;
using PortalSlotType = TelriRa.AutomationPortal.Api.IOs.SlotType;

namespace TelriRa.CoDeSysDeviceTypePlugin.Connections
{
    /// <summary>
    /// Exported to MEF both under its own type and as ISlotConfigurationService, so importers of
    /// either contract receive it.
    /// </summary>
    [Export]
    [Export(typeof(ISlotConfigurationService))]
    internal class SlotConfigurationService : ISlotConfigurationService
    {
        /// <summary>
        /// Receives the warnings and errors written while parsing property values; parsing reports
        /// through it rather than throwing.
        /// </summary>
        private readonly IMessageService _messageService;

        /// <summary>
        /// The contract slot type of each portal slot type, by meaning: byte and word channels are analog,
        /// bit channels digital; a slot without a direction takes the input type (its entries carry the direction).
        /// </summary>
        private static readonly Dictionary<PortalSlotType, SlotType> SlotTypes = new Dictionary<PortalSlotType, SlotType>
        {
            [PortalSlotType.Input] = SlotType.AnalogIn,
            [PortalSlotType.Output] = SlotType.AnalogOut,
            [PortalSlotType.Analog] = SlotType.AnalogIn,
            [PortalSlotType.AnalogueInput] = SlotType.AnalogIn,
            [PortalSlotType.AnalogueOutput] = SlotType.AnalogOut,
            [PortalSlotType.Digital] = SlotType.DigitalIn,
            [PortalSlotType.DigitalInput] = SlotType.DigitalIn,
            [PortalSlotType.DigitalOutput] = SlotType.DigitalOut,
            [PortalSlotType.PowerOut] = SlotType.Power,
            [PortalSlotType.InputDiagnosticsSingleTask] = SlotType.Special,
            [PortalSlotType.InputOutputDiagnosticsSingleTask] = SlotType.Special,
        };
        /// <summary>
        /// MEF calls this constructor and supplies the message service.
        /// </summary>
        [ImportingConstructor]
        public SlotConfigurationService(IMessageService messageService)
        {
            _messageService = messageService;
        }

        public void SetupSlots(ConnectionDto connectionDto, IEnumerable<IOSlotObject> slots, List<DevDescFile> devDescriptionsDescFiles, string protocolName)
        {
            Slot slot = null!;
            // BlockV1 slots are filtered out before any lookup, so they need no struct definition,
            // type mapping or device info.
            foreach (var portalSlot in slots.Where(portalSlot => portalSlot.SlotType != PortalSlotType.BlockV1))
            {
                var slotDevice = (IOSlotDevice)portalSlot.Device;
                // First throws when no struct definition lists protocolName, so every remaining
                // slot must support the protocol.
                var structDefinition = slotDevice.StructDefinitions.First(x => x.Protocols.Any(x => x == protocolName));
                // An unmapped slot type aborts the whole call; slots already added to
                // connectionDto.Slots stay there.
                if (!SlotTypes.TryGetValue(slotDevice.SlotType, out SlotType slotType))
                {
                    throw new ArgumentException(PluginTexts.SlavedeviceUnsupportedSlottypeGotSignalChannel, slotDevice.SlotType.ToString());
                }
                var codeSysDeviceInfo = GetCodeSysDeviceInfo(connectionDto, slotDevice);
                // A null device info drops the slot silently: no message is logged, no slot is
                // added and none of its description files are collected.
                if (codeSysDeviceInfo is not null)
                {
                    // Files are appended as they are, so repeated files across slots are not
                    // filtered out.
                    devDescriptionsDescFiles.AddRange(((CodeSysSlaveDevice)slotDevice).AbsoluteDevDescFiles);

                    slot = new Slot
                    {
                        Name = portalSlot.Name,
                        StructName = slotDevice.StructName + "_" + protocolName,
                        ValidParameterLength = slotDevice.ValidParameterLength,
                        NumberOfPins = slotDevice.NumberOfPins,
                        Type = slotType,
                        CodesysDeviceInfo = codeSysDeviceInfo
                    };
                    // The Modbus init infos are read from the properties of the portal slot object
                    // itself, not from its device.
                    AddModbusSlaveInitInfo(portalSlot, slot);
                    slot.StructDefinition = structDefinition;
                    connectionDto.Slots.Add(slot);
                }
            }
        }

        public IEnumerable<ModbusSlaveInitInfo> CreateModbusSlaveInitInfos(PortalObject device)
        {
            foreach (var property in device.Properties.OfType<ModbusInitProperty>())
            {
                // EnumValue is the current setting, and the default is first converted to its enum
                // value string, so both pass through the same parsing.
                ulong enumValue = AsULongOrDefault(((Property)property).EnumValue, ((Property)property).Name);
                ulong defaultValue = AsULongOrDefault(((Property)property).ConvertToEnumValue(property.DefaultValue), ((Property)property).Name);

                // This is an iterator, so no values are parsed and no messages are logged until
                // the caller enumerates the result.
                yield return new ModbusSlaveInitInfo
                {
                    Name = ((Property)property).Name,
                    Value = enumValue,
                    DefaultValue = defaultValue,
                    Bit = property.Bit,
                    Length = property.Length,
                    WriteOffset = property.Offset,
                    Description = ((Property)property).Description
                };
            }
        }

        /// <summary>
        /// "16#FF", "#XFF" and "0xFF" are all read as hex and give 255; anything else is read as
        /// decimal, so "42" gives 42.
        /// </summary>
        private ulong AsULongOrDefault(string value, string name)
        {
            try
            {
                // A null or empty value logs a warning rather than an error and maps to 0.
                if (string.IsNullOrEmpty(value))
                {
                    _messageService.AddMessage(string.Format(PluginTexts.LocalizedString12, name), LogLevel.Warning);
                    return 0UL;
                }
                if (value.StartsWith("16#"))
                {
                    return ulong.Parse(value.Remove(0, 3), System.Globalization.NumberStyles.HexNumber);
                }
                if (value.StartsWith("#X") || value.StartsWith("0x"))
                {
                    return ulong.Parse(value.Remove(0, 2), System.Globalization.NumberStyles.HexNumber);
                }
                return ulong.Parse(value);
            }
            catch (InvalidDataException)
            {
                // Both caught parse failures log an error naming the value and the property and
                // fall back to 0, so callers cannot tell a failed value from a real 0.
                _messageService.AddMessage(string.Format(PluginTexts.LocalizedString09, value, name), LogLevel.Error);
                return 0UL;
            }
            catch (FormatException)
            {
                _messageService.AddMessage(string.Format(PluginTexts.LocalizedString09, value, name), LogLevel.Error);
                return 0UL;
            }
        }

        private void AddModbusSlaveInitInfo(IOSlotObject portalSlot, Slot slot)
        {
            slot.ModbusSlaveInitInfos.AddRange(CreateModbusSlaveInitInfos(portalSlot));
        }

        private CoDeSysDeviceInfo? GetCodeSysDeviceInfo(ConnectionDto connectionDto, IOSlotDevice slotDevice)
        {
            if (connectionDto is ProgrammableIoConnectionDto)
            {
                // A programmable IO connection accepts only an Ethernet connector; if there is
                // none, the slot is dropped.
                return slotDevice.CoDeSysDeviceInfos.FirstOrDefault(x => x.Connector == CoDeSysConnector.Ethernet);
            }
            if (connectionDto is EtherCatSlaveConnectionDto)
            {
                // An EtherCAT slave connection prefers an EtherCat connector but falls back to the
                // first info of any kind.
                var codesysInfo = slotDevice.CoDeSysDeviceInfos.FirstOrDefault(x => x.Connector == CoDeSysConnector.EtherCat) ?? slotDevice.CoDeSysDeviceInfos.FirstOrDefault();
                return codesysInfo;
            }

            // Any other connection kind takes the first info, or null when the list is empty.
            return slotDevice.CoDeSysDeviceInfos.FirstOrDefault();
        }
    }
}
