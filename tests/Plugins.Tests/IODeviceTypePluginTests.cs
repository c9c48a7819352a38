using System.Linq;
using System.Runtime.Serialization;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.IODeviceTypePlugin;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// The IO plug-in's default slot structs. Creating IO heads and slots runs on portal objects, which Mono cannot load (WPF brush).
    /// </summary>
    public class IODeviceTypePluginTests
    {
        [Fact]
        public void SlotWithoutStructsGetsOneNamedUintChannelPerPinForEachProtocol()
        {
            // The provider's constructor registers its WPF theme; the struct generation does not need it.
            var provider = (IOSlotDeviceInformationContextProvider)FormatterServices.GetUninitializedObject(typeof(IOSlotDeviceInformationContextProvider));
            var slot = new IOSlotDevice { SlotType = SlotType.Input, NumberOfPins = 2 };

            provider.AddContextualInformation(slot);

            Assert.Equal(new[] { "BEP_ID", "CAN", "BYTE_ID" }, slot.StructDefinitions.Select(d => d.Protocols.First()));
            var channels = slot.StructDefinitions[0].StructEntries.Single().StructEntries;
            Assert.Equal(new[] { "Channel_Input_0", "Channel_Input_1" }, channels.Select(c => c.Name));
            Assert.All(channels, c => Assert.True(c.IsInput && c.BitLen == 16 && c.DataType == "UINT"));
            Assert.Equal(channels, slot.StructDefinitions[2].StructEntries);
        }

        [Fact]
        public void PlainSlotWithMoreThanEightPinsMapsItsChannelsIntoTwoBytes()
        {
            var provider = (IOSlotDeviceInformationContextProvider)FormatterServices.GetUninitializedObject(typeof(IOSlotDeviceInformationContextProvider));
            var slot = new IOSlotDevice { SlotType = SlotType.Input, NumberOfPins = 10 };

            provider.AddContextualInformation(slot);

            var channels = slot.StructDefinitions[0].StructEntries.Single().StructEntries;
            foreach (var bytes in new[] { slot.StructDefinitions[1].StructEntries, slot.StructDefinitions[2].StructEntries })
            {
                Assert.Equal(channels.Take(8), bytes[0].StructEntries);
                Assert.Equal(channels.Skip(8), bytes[1].StructEntries);
            }
        }

        [Fact]
        public void ProgrammableIoFindsTheDataStructOfADefaultSlot()
        {
            var provider = (IOSlotDeviceInformationContextProvider)FormatterServices.GetUninitializedObject(typeof(IOSlotDeviceInformationContextProvider));
            var slot = new IOSlotDevice { SlotType = SlotType.Output, NumberOfPins = 2 };

            provider.AddContextualInformation(slot);

            // The protocol that the CODESYS builder sets programmable-IO slots up with, taken as SlotConfigurationService takes it.
            Assert.Same(slot.StructDefinitions[0], slot.StructDefinitions.First(x => x.Protocols.Any(p => p == "eO")));
        }
    }
}
