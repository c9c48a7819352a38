using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Practices.ServiceLocation;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.Common.Messages;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
    public partial class CoDeSysProjectBuilderBase
    {
        /// <summary>
        /// Sends the CODESYS parameters of a portal object (its <see cref="CoDeSysDeviceProperty"/> entries) with the connection.
        /// </summary>
        protected static void AddProtocolParameters(IDevicePortalObject portalObject, ConnectionDto connectionDto)
        {
            // Only CoDeSysDeviceProperty entries are sent. DTOs are appended in property order,
            // and DTOs already on the connection are kept.
            foreach (var property in portalObject.Properties.OfType<CoDeSysDeviceProperty>())
            {
                // Servo scaling properties keep their own DTO type; all others share the base DTO.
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
        /// <summary>
        /// Flags, so File | ActivityLog (3) selects both.
        /// </summary>
        File = 1,
        ActivityLog = 2
    }

    /// <summary>The log folder of the builder's log lines.</summary>
    internal enum LogFolder
    {
        Message
    }

    /// <summary>
    /// The builder's log lines: written to the log under their caller, and to the messages pane (the activity log) when it is a destination.
    /// </summary>
    internal static class LoggerDestinationExtensions
    {
        /// <summary>
        /// The message always goes to the logger, whatever the destination.
        /// </summary>
        public static void Info(this ILoggerFacade logger, string message, LogDestination destination, LogFolder folder,
            [CallerFilePath] string callerFilePath = null, [CallerMemberName] string callerMemberName = null)
        {
            logger.Info(message, callerFilePath, callerMemberName);
            AddToActivityLog(message, destination, LogLevel.Information);
        }

        public static void Error(this ILoggerFacade logger, string message, LogDestination destination, LogFolder folder,
            [CallerFilePath] string callerFilePath = null, [CallerMemberName] string callerMemberName = null)
        {
            logger.Error(message, callerFilePath, callerMemberName);
            AddToActivityLog(message, destination, LogLevel.Error);
        }

        /// <summary>
        /// The messages pane is reached through ServiceLocator.Current, which must be set up before
        /// logging with ActivityLog.
        /// </summary>
        private static void AddToActivityLog(string message, LogDestination destination, LogLevel level)
        {
            if (destination.HasFlag(LogDestination.ActivityLog))
            {
                ServiceLocator.Current.GetInstance<IMessageService>().AddMessage(MessageCategoryNames.Build, message, level);
            }
        }
    }

    /// <summary>
    /// The device-description properties that the builder reads from a portal object.
    /// </summary>
    internal static class DeviceDescriptionProperties
    {
        /// <summary>
        /// The default is bool.FalseString, "False".
        /// </summary>
        public static readonly DeviceDescriptionProperty WriteInRun = new DeviceDescriptionProperty("WriteInRun", bool.FalseString);
    }

    /// <summary>
    /// A device-description property name paired with its default value as text.
    /// </summary>
    internal sealed class DeviceDescriptionProperty
    {
        public DeviceDescriptionProperty(string name, string defaultValue)
        {
            Name = name;
            DefaultValue = defaultValue;
        }

        public string Name { get; }

        public string DefaultValue { get; }

        /// <summary>
        /// Lets a property be passed wherever its name string is expected.
        /// </summary>
        public static implicit operator string(DeviceDescriptionProperty property) => property.Name;
    }
}
