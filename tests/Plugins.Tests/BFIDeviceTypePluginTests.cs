/*
 * Tests BFIDeviceInformationContextProvider with Fake services. It reads init parameters from a
 * property-description file and adds the default struct definitions. For Modbus TCP, the channel
 * configuration service exported by the CoDeSysPlugin services assembly maps a BFI connection's
 * status and control data.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using BFIDeviceTypePlugin;
using BFIDeviceTypePlugin.Connections;
using CoDeSys.Sdk;
using Ix.Tests;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Services.Channels;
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
        public void DeviceContextReadsTheInitParameters()
        {
            // The resource fake returns this path for every call, so the relative path "bfi.xml"
            // only has to be set, not to exist.
            var file = Path.GetTempFileName();
            // Offset "0x1A" is a hex string and is read as 26.
            File.WriteAllText(file, "<PropertyDescription><InitParameter><Message><Property>Baudrate</Property><Offset>0x1A</Offset>" +
                "<DataType>UINT</DataType><Bit>16</Bit><InitValues><Value0>2580</Value0></InitValues></Message></InitParameter></PropertyDescription>");
            var provider = new BFIDeviceInformationContextProvider(new Fake<IDeviceResourceService>(call => file).Object, null, new Fake<IMessageService>().Object);
            var device = new BFIDevice { PropertyDescriptionRelativePath = "bfi.xml" };

            provider.AddContextualInformation(device);
            // Deleting right after the call shows that everything needed was read during
            // AddContextualInformation.
            File.Delete(file);

            // Single shows that exactly one property is made from the one Message element.
            var property = (BFIInitProperty)device.Properties.Single();
            // The default and current values are equal right after reading, and the property is
            // hidden from the grid.
            Assert.Equal(("Baudrate", 26, "UINT", 16, "8025", "8025", false),
                (property.Name, property.Offset, property.Type, property.Bit, property.DefaultValue, property.Value, property.IsBrowsable));
            Assert.True(device.InitParametersAreAdded);
        }

        [Fact]
        public void EachBfiConnectionFindsItsStructAmongTheDefaultOnes()
        {
            // The resource fake returns null here, so only the built-in definitions are tested.
            var provider = new BFIDeviceInformationContextProvider(new Fake<IDeviceResourceService>().Object, null, new Fake<IMessageService>().Object);
            var device = new BFIDevice();

            provider.AddContextualInformation(device);

            // The protocols that the serial, TCP and EtherCAT DTO providers look the struct up by.
            var protocols = new[] { "Modbus_Serial_Master_BFI", "Modbus_Tcp_Master_BFI", new EtherCatBFIConnectionDtoProvider().SupportedProtocolName };
            var structs = protocols.Select(p => device.StructDefinitions.FindIndex(d => d.Protocols.Contains(p)));
            // Serial uses struct 0, while TCP and EtherCAT share struct 1.
            Assert.Equal(new[] { 0, 1, 1 }, structs);
        }

        [Fact]
        public void ModbusTcpBfiReadsItsStatusDataAndWritesItsControlData()
        {
            var device = new BFIDevice();
            new BFIDeviceInformationContextProvider(new Fake<IDeviceResourceService>().Object, null, new Fake<IMessageService>().Object).AddContextualInformation(device);
            var dto = new ModbusTcpMasterBFIConnectionDto { Name = "Bfi", StructDefinition = device.StructDefinitions.First(d => d.Protocols.Contains("Modbus_Tcp_Master_BFI")) };
            var connector = new Connector();
            // Every call on the slave returns a device fake, and every call on that returns a list
            // holding the one connector, so the service writes its channels into it.
            var slave = new Fake<IMetaObject>(call => new Fake<IDeviceObject>(_ => new List<IConnector> { connector }).Object);
            var services = new CompositionContainer(new AssemblyCatalog(typeof(IChannelConfigurationService).Assembly)).GetExportedValues<IChannelConfigurationService>();

            // The first exported service that supports the DTO's type is used.
            services.First(x => x.Supports(dto.GetType())).ConfigureChannels(slave.Object, dto);

            // ToDictionary throws on a repeated key, so this also checks there is exactly one
            // input and one output channel.
            var mapped = connector.HostParameterSet.Cast<IParameter>().Where(p => p.ChannelType != ChannelType.None)
                .ToDictionary(p => p.ChannelType, p => p.IoMapping.VariableMappings[0].Variable);
            // Variables are addressed as Application.AllBFIs.<connection name>.StatusData, and the
            // output below as ControlData.
            Assert.Equal("Application.AllBFIs.Bfi.StatusData", mapped[ChannelType.Input]);
            Assert.Equal("Application.AllBFIs.Bfi.ControlData", mapped[ChannelType.Output]);
        }
    }
}
