/*
 * Fills in default struct definitions for an IO slot device that has none, then passes the device
 * on to the base provider. Three definitions are added in a fixed order: a data layout tagged
 * BEP_ID and eO, a mapping tagged CAN and a mapping tagged BYTE_ID. The data layout has one top
 * entry holding either one 16-bit UINT per pin or a 16-bit diagnostics word whose BOOL bits stand
 * for the pins. Both mappings reuse those pin entries, grouping them into two BYTE entries when
 * there are more than eight pins. MEF supplies the constructor's services, which go unchanged to
 * the base class.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.Common.Messages;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using SlotType = TelriRa.AutomationPortal.Api.IOs.SlotType;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace TelriRa.IODeviceTypePlugin
{
    [Export(typeof(IDeviceInformationContextProvider))]
    class IOSlotDeviceInformationContextProvider : IODeviceInformationContextProvider
    {
        [ImportingConstructor]
        public IOSlotDeviceInformationContextProvider(IDeviceResourceService deviceResourceService
          , IResourceDictionaryInjectorService resourceDictionaryInjectorService, IMessageService messageService)
          : base(deviceResourceService, resourceDictionaryInjectorService, messageService)
        {

        }

        /// <summary>
        /// Reports IOSlotDevice as the handled type; AddContextualInformation casts to it and
        /// throws InvalidCastException for any other device.
        /// </summary>
        public override Type SupportedType
        {
            get { return typeof(IOSlotDevice); }
        }

        public override void AddContextualInformation(IDevice device)
        {
            IOSlotDevice ioSlotDevice = (IOSlotDevice)device;

            // Existing definitions are kept as they are: only a null or empty list starts
            // generation, while the base call at the end runs in both cases.
            if (ioSlotDevice.StructDefinitions == null || ioSlotDevice.StructDefinitions.Count == 0)
            {
                ioSlotDevice.StructDefinitions = new List<SlotStructDefinition>();

                SlotStructDefinition dataStructDef = new SlotStructDefinition();
                // IsInput is true only for Input and InputDiagnosticsSingleTask, so Output and
                // InputOutputDiagnosticsSingleTask entries count as outputs; every entry below
                // repeats this test.
                SlotStructEntry channelsEntry = new SlotStructEntry() { IsInput = ioSlotDevice.SlotType == SlotType.Input || ioSlotDevice.SlotType == SlotType.InputDiagnosticsSingleTask };
                dataStructDef.StructEntries.Add(channelsEntry);

                int pinIndex;
                // Slot types other than the four handled here leave the channels entry empty, as
                // does a zero or negative pin count, since the loops then never run.
                if (ioSlotDevice.SlotType == SlotType.Input || ioSlotDevice.SlotType == SlotType.Output)
                {
                    //Unpack the channels into the Channels entry.
                    pinIndex = 0;
                    // For an Input slot with 3 pins this adds entries with Index "0", "1" and "2",
                    // each a 16-bit UINT named Channel_ plus the slot-type string and the pin
                    // number.
                    while (pinIndex < ioSlotDevice.NumberOfPins)
                    {
                        channelsEntry.StructEntries.Add(new SlotStructEntry()
                        {
                            Index = pinIndex.ToString(),
                            Name = String.Format("Channel_{0}_{1}", GetPinDataSourceTypeAsString(ioSlotDevice), pinIndex),
                            BitLen = 16,
                            DataType = "UINT",
                            IsInput = ioSlotDevice.SlotType == SlotType.Input || ioSlotDevice.SlotType == SlotType.InputDiagnosticsSingleTask
                        });
                        ++pinIndex;
                    }
                }
                else if (ioSlotDevice.SlotType == SlotType.InputDiagnosticsSingleTask ||
                         ioSlotDevice.SlotType == SlotType.InputOutputDiagnosticsSingleTask)
                {
                    //Add the diagnostics word to the Channels entry and unpack the channels as bits into it.

                    SlotStructEntry diagnosticsEntry = new SlotStructEntry()
                    {
                        Index = Const.DiagnosticsIndex,
                        Name = String.Empty,
                        BitLen = 16,
                        DataType = "UINT",
                        IsInput = ioSlotDevice.SlotType == SlotType.Input || ioSlotDevice.SlotType == SlotType.InputDiagnosticsSingleTask
                    };
                    // The word sits under the channels entry, so diagnostics pins end up two
                    // levels below the data definition's top entry.
                    channelsEntry.StructEntries.Add(diagnosticsEntry);

                    pinIndex = 0;
                    while (pinIndex < ioSlotDevice.NumberOfPins)
                    {
                        diagnosticsEntry.StructEntries.Add(new SlotStructEntry()
                        {
                            Index = pinIndex.ToString(),
                            Name = String.Format("Channel_{0}_{1}", GetPinDataSourceTypeAsString(ioSlotDevice), pinIndex),
                            BitLen = 1,
                            DataType = "BOOL",
                            IsInput = ioSlotDevice.SlotType == SlotType.Input || ioSlotDevice.SlotType == SlotType.InputDiagnosticsSingleTask
                        });
                        ++pinIndex;
                    }
                }


                dataStructDef.Protocols = new List<string> { "BEP_ID", "eO" };
                ioSlotDevice.StructDefinitions.Add(dataStructDef);

                //A plain slot's pins are its channels, a diagnostics slot's the bits of its diagnostics word.
                var pins = ioSlotDevice.SlotType == SlotType.Input || ioSlotDevice.SlotType == SlotType.Output
                    ? channelsEntry.StructEntries
                    : channelsEntry.StructEntries.SelectMany(entry => entry.StructEntries).ToList();
                // For Input or Output, pins is the channels entry's own list rather than a copy;
                // for diagnostics types it is a new list of the BOOL bits, and for other types it
                // is empty.
                SlotStructDefinition mappingStructDef = new SlotStructDefinition();
                //Diagnostics slots with up to 8 pins map the channel bits directly. With more 
                //than 8 pins, the channels are handled as 2 BYTE-mapped structure entries.
                if ((ioSlotDevice.SlotType == SlotType.InputDiagnosticsSingleTask ||
                    ioSlotDevice.SlotType == SlotType.InputOutputDiagnosticsSingleTask) &&
                    ioSlotDevice.NumberOfPins <= 8)
                {
                    // The double SelectMany steps from the channels entry to the diagnostics word
                    // and then to its BOOL bit entries, so the CAN layout lists the bits
                    // themselves.
                    mappingStructDef.StructEntries = dataStructDef.StructEntries
                        .SelectMany(entry => entry.StructEntries)
                        .SelectMany(entry => entry.StructEntries)
                        .ToList();
                }
                else if (ioSlotDevice.NumberOfPins > 8)
                {
                    // With 12 pins, the first BYTE holds pins 0 to 7 and the second holds pins 8
                    // to 11; the second takes every pin past the eighth, whatever the count.
                    mappingStructDef.StructEntries = new List<SlotStructEntry>
                    {
                        new SlotStructEntry
                        {
                            BitLen = 8,
                            DataType = "BYTE",
                            StructEntries =
                                pins.Take(8).ToList()
                        },
                        new SlotStructEntry
                        {
                            BitLen = 8,
                            DataType = "BYTE",
                            StructEntries =
                                pins.Skip(8).ToList()
                        }
                    };
                }
                else
                {
                    // Reached by Input or Output slots with at most 8 pins and by other slot
                    // types; the new list copies the top entry's children, giving the UINT
                    // channels or an empty list.
                    mappingStructDef.StructEntries = new List<SlotStructEntry>(dataStructDef.StructEntries[0].StructEntries);
                }

                mappingStructDef.Protocols = new List<string> { "CAN" };
                ioSlotDevice.StructDefinitions.Add(mappingStructDef);

                mappingStructDef = new SlotStructDefinition();
                // Unlike the CAN mapping, this test ignores slot type, so a diagnostics slot with
                // up to 8 pins maps its whole diagnostics word rather than its bits.
                if (ioSlotDevice.NumberOfPins <= 8)
                {
                    mappingStructDef.StructEntries = new List<SlotStructEntry>(dataStructDef.StructEntries[0].StructEntries);
                }
                else
                {
                    // The same two-BYTE split as the CAN mapping, again taken from pins.
                    mappingStructDef.StructEntries = new List<SlotStructEntry>
                    {
                        new SlotStructEntry
                        {
                            BitLen = 8,
                            DataType = "BYTE",
                            StructEntries =
                                pins.Take(8).ToList()
                        },
                        new SlotStructEntry
                        {
                            BitLen = 8,
                            DataType = "BYTE",
                            StructEntries =
                                pins.Skip(8).ToList()
                        }
                    };
                }

                mappingStructDef.Protocols = new List<string> { "BYTE_ID" };
                ioSlotDevice.StructDefinitions.Add(mappingStructDef);
            }

            // Runs after the three definitions are in place, or directly when the device already
            // had definitions.
            base.AddContextualInformation(device);
        }

        /// <summary>
        /// Retrieves the DataType of the given IOSlotDevice expressed as a string.
        /// </summary>
        /// <param name="ioSlotDevice">The provided IOSlotDevice.</param>
        /// <returns>A string representing the DataType of the given IOSlotDevice.</returns>
        private static string GetPinDataSourceTypeAsString(IOSlotDevice ioSlotDevice)
        {
            // Only called for the four slot types below, so AddContextualInformation never gets
            // the empty-string default.
            var dataType = string.Empty;
            switch (ioSlotDevice.SlotType)
            {
                case SlotType.Input:
                    dataType = Const.Input;
                    break;
                case SlotType.Output:
                    dataType = Const.Output;
                    break;
                case SlotType.InputDiagnosticsSingleTask:
                    dataType = Const.InputDiagnosticsSingleTask;
                    break;
                case SlotType.InputOutputDiagnosticsSingleTask:
                    dataType = Const.InputOutputDiagnosticsSingleTask;
                    break;
            }

            return dataType;
        }
    }
}
