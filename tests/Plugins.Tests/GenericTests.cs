/*
 * Tests the generic CODESYS slave. Setting a slot's size creates pins addressed under the parent
 * node. The hex converter stores offsets as decimal strings. A Modbus TCP DTO configures its
 * channel parameters and pin mappings on a connector through the exported channel configuration
 * service. The serial provider's private port parser is reached by reflection.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using CoDeSys.Sdk;
using GenericDeviceTypePlugin;
using GenericDeviceTypePlugin.Connections;
using GenericDeviceTypePlugin.Converters;
using Ix.Tests;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.CoDeSysPlugin.Services.Channels;
using Xunit;
using ContractSlotType = TelriRa.CoDeSysPlugin.Contract.Connection.SlotType;
using ModbusTcpMasterConnectionDto = TelriRa.CoDeSysPlugin.Contract.Connection.ModbusTcpMasterConnectionDto;
using Slot = TelriRa.CoDeSysPlugin.Contract.Connection.Slot;

namespace Plugins.Tests
{
    /// <summary>
    /// The generic CODESYS slave's IO slots and property grid. Its connection DTO providers cast to its portal object,
    /// which Mono cannot load (WPF brush).
    /// </summary>
    public class GenericTests
    {
        [Fact]
        public void SlotSizeCreatesOnePinPerWordAddressedUnderTheNode()
        {
            // The node fake answers "Slave" to every call, and that name becomes the prefix of
            // each pin path.
            var node = new Fake<IIONode>(call => "Slave");
            var slot = new GenericCodesysSlotObject { Name = "Inputs", Parent = node.Object, SlotType = SlotType.Input };

            // Setting BitSize rebuilds the pins: a size of 2 yields two pins.
            slot.BitSize = 2;

            // Paths follow "<node>.<slot>[<index>]", indexed from 0.
            Assert.Equal(new[] { "Slave.Inputs[0]", "Slave.Inputs[1]" }, slot.Pins.Select(p => p.IOAddressPath));
            Assert.All(slot.Pins, p => Assert.True(p.IsInput));
        }

        [Fact]
        public void AHexOffsetIsStoredAsItsNumber()
        {
            // "0x1F" is returned as the decimal string "31", not as a number.
            Assert.Equal("31", new StringToHexConverter().ConvertFrom(null, null, "0x1F"));
        }

        [Fact]
        public void ModbusSlaveDtoConfiguresItsChannelOnTheCodesysSide()
        {
            // 0x100 and 0x200 appear below in decimal as "256" and "512".
            var dto = new ModbusTcpMasterConnectionDto { Name = "Slave", ReadOffset = 0x100, WriteOffset = 0x200 };
            dto.Slots.Add(new Slot { Name = Default.InputsSlotName, NumberOfPins = 3, Type = ContractSlotType.Input });
            dto.Slots.Add(new Slot { Name = Default.OutputsSlotName, NumberOfPins = 2, Type = ContractSlotType.Output });
            // The struct definitions must be added before the channels are configured from the
            // DTO.
            ModbusTcpMasterConnectionDtoProvider.AddStructDefinitions(dto);
            var connector = new Connector();
            var slave = new Fake<IMetaObject>(call => new Fake<IDeviceObject>(_ => new List<IConnector> { connector }).Object);
            var services = new CompositionContainer(new AssemblyCatalog(typeof(IChannelConfigurationService).Assembly)).GetExportedValues<IChannelConfigurationService>();

            services.First(x => x.Supports(dto.GetType())).ConfigureChannels(slave.Object, dto);

            var channel = connector.HostParameterSet.GetParameter(0x0110_0000).SubElements.Select(x => x.Value);
            // Includes the read offset 256 followed by the 3 input pins, and the write offset 512
            // followed by the 2 output pins.
            Assert.Equal(new[] { "23", "256", "3", "512", "2", "5", "0", "true" }, channel);
            // Takes the first variable mapping of each sub-element of the given parameter.
            string[] Mapped(long id) => connector.HostParameterSet.GetParameter(id).SubElements.Select(x => x.IoMapping.VariableMappings[0].Variable).ToArray();
            // Each input pin maps to Application.<slave name>.Inputs[i], one per pin.
            Assert.Equal(new[] { "Application.Slave.Inputs[0]", "Application.Slave.Inputs[1]", "Application.Slave.Inputs[2]" }, Mapped(0x0144_0100));
            Assert.Equal(new[] { "Application.Slave.Outputs[0]", "Application.Slave.Outputs[1]" }, Mapped(0x0184_0200));
        }

        [Fact]
        public void ModbusSerialPortNumberComesFromTheMasterPortName()
        {
            // GetPortNumber is private and static, so it needs NonPublic | Static and is invoked
            // with a null target.
            var getPortNumber = typeof(ModbusSerialMasterConnectionDtoProvider).GetMethod("GetPortNumber", BindingFlags.NonPublic | BindingFlags.Static);

            // The port name "RS485:2" yields 3. Invoke returns the int boxed, and it compares
            // equal to 3.
            Assert.Equal(3, getPortNumber.Invoke(null, new object[] { "RS485:2" }));
        }
    }
}
