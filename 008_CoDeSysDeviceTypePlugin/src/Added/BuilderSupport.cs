using System;
using System.Linq;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysPlugin.Contract.Connection;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
    public partial class CoDeSysProjectBuilderBase
    {
        /// <summary>
        /// Sends the CODESYS parameters of a portal object (its <see cref="CoDeSysDeviceProperty"/> entries) with the connection.
        /// </summary>
        protected static void AddProtocolParameters(IDevicePortalObject portalObject, ConnectionDto connectionDto)
        {
            foreach (var property in portalObject.Properties.OfType<CoDeSysDeviceProperty>())
            {
                var dto = property is ServoScalingProperty ? new ServoScalingPropertyDto() : new CoDeSysDevicePropertyDto();
                dto.ParameterId = property.ParameterId;
                dto.Level = property.Level;
                dto.ProtocolType = property.ProtocolType;
                dto.Value = property.Value;
                connectionDto.PropertyDtos.Add(dto);
            }
        }
    }

    /// <summary>Where the builder's log lines go.</summary>
    [Flags]
    internal enum LogDestination
    {
        File = 1,
        ActivityLog = 2
    }

    /// <summary>The log folder of the builder's log lines.</summary>
    internal enum LogFolder
    {
        Message
    }

    internal static class LoggerDestinationExtensions
    {
        public static void Info(this ILoggerFacade logger, string message, LogDestination destination, LogFolder folder) => logger.Info(message, destination.ToString(), folder.ToString());

        public static void Error(this ILoggerFacade logger, string message, LogDestination destination, LogFolder folder) => logger.Error(message, destination.ToString(), folder.ToString());
    }

    /// <summary>
    /// The device-description properties that the builder reads from a portal object.
    /// </summary>
    internal static class DeviceDescriptionProperties
    {
        public static readonly DeviceDescriptionProperty WriteInRun = new DeviceDescriptionProperty("WriteInRun", bool.FalseString);
    }

    internal sealed class DeviceDescriptionProperty
    {
        public DeviceDescriptionProperty(string name, string defaultValue)
        {
            Name = name;
            DefaultValue = defaultValue;
        }

        public string Name { get; }

        public string DefaultValue { get; }

        public static implicit operator string(DeviceDescriptionProperty property) => property.Name;
    }
}
