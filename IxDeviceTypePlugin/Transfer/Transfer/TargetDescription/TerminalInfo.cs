/*
 * Holds what one panel reported to the connected-terminals scan, can copy all of it from another
 * instance, and compares instances by MAC address alone, ignoring case, so repeated replies from
 * one panel count once in sets and dictionaries.
 */
using System;
using TelriRa.IxDeviceTypePlugin.Transfer.iXDependent;

namespace TelriRa.IxDeviceTypePlugin.Transfer.Transfer.TargetDescription
{
    /// <summary>
    /// A panel that answered the scan for connected terminals.
    /// </summary>
    public class TerminalInfo
    {
        public string IpAddress { get; set; }

        public string MacAddress { get; set; }

        public string TerminalType { get; set; }

        public string Brand { get; set; }

        public string HardwareType { get; set; }

        public string Description { get; set; }

        public string ImageSource { get; set; }

        public Version ProtocolVersion { get; set; }

        [RequiredProtocolVersion("2.0", "StartCommunicationServer")]
        public bool SupportsStartCommunicationServer { get; set; }

        [RequiredProtocolVersion("2.0", "StopCommunicationServer")]
        public bool SupportsStopCommunicationServer { get; set; }

        /// <summary>
        /// Copies every property, including the protocol version and both flags; a null value
        /// throws. Taking a different MacAddress changes the hash code, so an instance inside a
        /// hash set or used as a key keeps its old bucket.
        /// </summary>
        public virtual void AssignValues(TerminalInfo value)
        {
            IpAddress = value.IpAddress;
            MacAddress = value.MacAddress;
            TerminalType = value.TerminalType;
            Brand = value.Brand;
            HardwareType = value.HardwareType;
            Description = value.Description;
            ImageSource = value.ImageSource;
            ProtocolVersion = value.ProtocolVersion;
            SupportsStartCommunicationServer = value.SupportsStartCommunicationServer;
            SupportsStopCommunicationServer = value.SupportsStopCommunicationServer;
        }

        /// <summary>
        /// Two replies are of the same panel when they carry the same MAC address.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is TerminalInfo other && string.Equals(MacAddress, other.MacAddress, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Null is hashed as the empty string, matching Equals, where two null MAC addresses
            // are equal.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(MacAddress ?? string.Empty);
        }
    }
}
