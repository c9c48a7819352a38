/*
 * Round-trips the cloud-configuration and controller-result data contracts through
 * DataContractSerializer and checks that their fields survive, including a derived
 * connection-settings type.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.Serialization;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Controller.DriverSettings;
using Valvilio.IXExtension.CloudConfigurationContract;
using Xunit;

namespace Protocols.Tests
{
    /// <summary>
    /// The data contracts that iX and its cloud extension exchange with the portal, through DataContractSerializer.
    /// </summary>
    public class ContractTests
    {
        [Fact]
        public void CloudConfigurationDtosRoundTrip()
        {
            var namespaceId = Guid.NewGuid();
            DataSourceDto[] sources = RoundTrip(new[] { new DataSourceDto("Tag1", "INT") });

            Assert.Equal(namespaceId, RoundTrip(new CloudConfigurationDto(namespaceId)).NamespaceId);
            Assert.Equal("INT", sources[0].DataType);
        }

        [Fact]
        public void ControllerResultKeepsItsSerialSettings()
        {
            var sent = new ControllerResultDto
            {
                Result = ControllerResult.DriverNotFound,
                ConnectionSettings = new SerialConnectionSettings(19200, 2, 8, StopBits.One, Parity.Even, SerialPortType.None)
            };

            ControllerResultDto received = RoundTrip(sent);

            Assert.Equal(ControllerResult.DriverNotFound, received.Result);
            // Assert.IsType fails unless the settings come back as exactly
            // SerialConnectionSettings, so this also checks that the derived type is kept through
            // the contract.
            Assert.Equal(Parity.Even, Assert.IsType<SerialConnectionSettings>(received.ConnectionSettings).Parity);
        }

        /// <summary>
        /// Writes the value to an in-memory stream with a serializer for the static type T and
        /// reads it back into a new object.
        /// </summary>
        private static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                // Rewinds the stream; without this, ReadObject would start at the end of the
                // written data and fail.
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
