/*
 * Saves a device model to XML through ExtraTypesImportingSerializationService and reads it back.
 * That service wraps SerializationService and takes its known types from the Types providers. The
 * round trip checks that members typed as base classes, such as ports and variables, come back as
 * their concrete types. The service must also report serializer faults as SerializationException.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Portal.Api.Contract;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.AutomationPortal.Api.Serialization.Private;
using TelriRa.CommonSystemServices.IO;
using Xunit;

namespace Api.Tests
{
    public class SerializationTests
    {
        /// <summary>
        /// A provider whose types can be set by hand, one per array in ModelTypes.
        /// </summary>
        private class Types : IExtraTypesProvider
        {
            public Type[] ExtraTypes { get; set; }
        }

        // Stand for the Api's Devices and Connection ExtraTypesProviders, whose other types (PortalObject subclasses) need WPF.
        private static readonly Type[][] ModelTypes = { new[] { typeof(ConnectableDevice) }, new[] { typeof(EthernetPort), typeof(SerialPort), typeof(StandardVariable) } };

        private static IExtraTypesImportingSerializationService Service(params Type[][] providers)
        {
            // Each array becomes one provider, so Service() with no arguments has no extra types.
            return new ExtraTypesImportingSerializationService(
                new SerializationService(new DirectoryService(), new FileService()),
                providers.Select(types => new Types { ExtraTypes = types }).ToArray());
        }

        [Fact]
        public void DeviceModelIsSavedAndLoadedWithItsExtraTypes()
        {
            var device = new ConnectableDevice { Name = "PLC", Version = "1.0" };
            device.CommunicationPorts.Add(new EthernetPort { PortName = "X1", IPAddress = "10.0.0.5", Protocols = { new Protocol { Name = "Modbus", MasterSlaveMode = MasterSlaveMode.Master } } });
            device.CommunicationPorts.Add(new SerialPort { PortName = "COM1", BaudRate = 19200 });
            var part = new SolutionPart { Script = "Plc.Start();" };
            part.Variables.Add(new StandardVariable { Name = "Speed", IOAddress = "X_AI1" });
            device.Solutions.Add(new Solution { Id = "Conveyor", SolutionParts = { part } });
            // The file sits in a new folder with a random name that does not exist yet.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "device.xml");

            // The device is written and read as the base type Device, so ConnectableDevice, the
            // ports and StandardVariable must come from the extra types. Separate service
            // instances are used for saving and loading, so the load relies only on the file.
            Service(ModelTypes).Serialize<Device>(path, device);
            var loaded = (ConnectableDevice)Service(ModelTypes).Deserialize<Device>(path);

            // Id is expected to be Name and Version joined by a bar: "PLC" and "1.0" give
            // "PLC|1.0".
            Assert.Equal("PLC|1.0", loaded.Id);
            var ethernet = loaded.CommunicationPorts.OfType<EthernetPort>().Single();
            Assert.Equal("10.0.0.5", ethernet.IPAddress);
            Assert.Equal(MasterSlaveMode.Master, ethernet.Protocols.Single().MasterSlaveMode);
            var variable = (StandardVariable)loaded.Solutions.Single().SolutionParts.Single().Variables.Single();
            Assert.Equal("X_AI1", variable.IOAddress);
            Assert.Equal(19200, loaded.CommunicationPorts.OfType<SerialPort>().Single().BaudRate);
        }

        [Fact]
        public void SerializerFaultsComeOutAsSerializationException()
        {
            // With no providers, ConnectableDevice is unknown when written as Device, and that
            // fault must surface as SerializationException.
            Assert.Throws<SerializationException>(() => Service().Serialize<Device>(new MemoryStream(), new ConnectableDevice()));
            // The XML is cut off after an open element.
            Assert.Throws<SerializationException>(() => Service(ModelTypes).Deserialize(typeof(Device), "<Device><Name>"));
        }
    }
}
