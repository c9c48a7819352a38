using System.IO;
using System.Linq;
using BFIDeviceTypePlugin;
using Ix.Tests;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.Common.Messages;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// The BFI plug-in's device context. Its DTO providers read the BFI through IPortalObject, whose WPF brush Mono cannot load even in a fake.
    /// </summary>
    public class BFIDeviceTypePluginTests
    {
        [Fact]
        public void DeviceContextReadsTheInitParametersAndAddsTheModbusStructs()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "<PropertyDescription><InitParameter><Message><Property>Baudrate</Property><Offset>0x1A</Offset>" +
                "<DataType>UINT</DataType><Bit>16</Bit><InitValues><Value0>2580</Value0></InitValues></Message></InitParameter></PropertyDescription>");
            var provider = new BFIDeviceInformationContextProvider(new Fake<IDeviceResourceService>(call => file).Object, null, new Fake<IMessageService>().Object);
            var device = new BFIDevice { PropertyDescriptionRelativePath = "bfi.xml" };

            provider.AddContextualInformation(device);
            File.Delete(file);

            var property = (BFIInitProperty)device.Properties.Single();
            Assert.Equal(("Baudrate", 26, "UINT", 16, "8025", "8025", false),
                (property.Name, property.Offset, property.Type, property.Bit, property.DefaultValue, property.Value, property.IsBrowsable));
            Assert.Equal(new[] { "ModbusSerialRTU", "ModbusTCP,ModbusTCP_Master" }, device.StructDefinitions.Select(d => string.Join(",", d.Protocols)));
            Assert.True(device.InitParametersAreAdded);
        }
    }
}
