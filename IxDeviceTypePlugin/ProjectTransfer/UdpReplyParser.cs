/*
 * Turns a panel's reply to the connected-terminals scan into a TerminalInfo, and for an event
 * argument wraps it in a TerminalAppearanceInfo; a non-string object, too few fields or another
 * first word yields null instead.
 */
using CommunicationServer.Protocols.Interfaces.Events;
using TelriRa.IxDeviceTypePlugin.Transfer.iXDependent;
using TelriRa.IxDeviceTypePlugin.Transfer.Transfer.Data;
using TelriRa.IxDeviceTypePlugin.Transfer.Transfer.TargetDescription;
using TelriRa.IxDeviceTypePlugin.Transfer.Wizards;

namespace TelriRa.IxDeviceTypePlugin.ProjectTransfer
{
    /// <summary>
    /// Reads a panel's reply to the connected-terminals request:
    /// "ConnectedTerminals;ip;mac;terminal type;brand;hardware type;description;protocol version".
    /// </summary>
    internal static class UdpReplyParser
    {
        /// <summary>
        /// Fields past the eighth are ignored, so a reply with extra trailing fields still parses.
        /// </summary>
        private const int FieldCount = 8;

        public static TerminalAppearanceInfo Parse(ObjectEventArgs e)
        {
            // A non-string payload becomes null here and is rejected the same way as a missing
            // reply.
            var info = ParseTerminalInfo(e.Object as string);
            return info == null ? null : new TerminalAppearanceInfo(info);
        }

        internal static TerminalInfo ParseTerminalInfo(string reply)
        {
            var fields = reply?.Split(';');
            if (fields == null || fields.Length < FieldCount || fields[0] != Constants.Udp.ConnectedTerminalsReplay)
            {
                return null;
            }

            var info = new TerminalInfo
            {
                IpAddress = fields[1],
                MacAddress = fields[2],
                TerminalType = fields[3],
                Brand = fields[4],
                HardwareType = fields[5],
                Description = fields[6]
            };
            ProtocolSupport.SetFromProtocolVersion(info, fields[7]);
            return info;
        }
    }
}
