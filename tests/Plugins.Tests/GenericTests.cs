using System;
using System.Linq;
using System.Reflection;
using GenericDeviceTypePlugin;
using GenericDeviceTypePlugin.Connections;
using GenericDeviceTypePlugin.Converters;
using Ix.Tests;
using TelriRa.AutomationPortal.Api.IOs;
using Xunit;
using ContractSlotType = TelriRa.CoDeSysPlugin.Contract.Connection.SlotType;

namespace Plugins.Tests
{
    /// <summary>
    /// The generic CODESYS slave's IO slots and property grid. Its connection DTO providers cast to its portal object,
    /// which Mono cannot load (WPF brush).
    /// </summary>
    public class GenericTests
    {
        [Fact]
        public void SlotSizeCreatesOnePinPerBitAddressedUnderTheNode()
        {
            var node = new Fake<IIONode>(call => "Slave");
            var slot = new GenericCodesysSlotObject { Name = "Inputs", Parent = node.Object, SlotType = SlotType.Input };

            slot.BitSize = 2;

            Assert.Equal(new[] { "Slave.Inputs[0]", "Slave.Inputs[1]" }, slot.Pins.Select(p => p.IOAddressPath));
            Assert.All(slot.Pins, p => Assert.True(p.IsInput));
        }

        [Fact]
        public void AHexOffsetIsStoredAsItsNumber()
        {
            Assert.Equal("31", new StringToHexConverter().ConvertFrom(null, null, "0x1F"));
        }

        [Fact]
        public void ModbusProvidersFindAContractTypeForEachSlotOfTheSlave()
        {
            Assert.All(new[] { SlotType.Input, SlotType.Output }, type => Assert.True(Enum.TryParse(type.ToString(), out ContractSlotType _)));
        }

        [Fact]
        public void ModbusSerialPortNumberComesFromTheMasterPortName()
        {
            var getPortNumber = typeof(ModbusSerialMasterConnectionDtoProvider).GetMethod("GetPortNumber", BindingFlags.NonPublic | BindingFlags.Static);

            Assert.Equal(3, getPortNumber.Invoke(null, new object[] { "RS485:2" }));
        }
    }
}
