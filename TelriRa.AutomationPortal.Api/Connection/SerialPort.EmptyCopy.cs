/*
 * Serial port type with no members of its own, whose class name is what the connection service
 * matches as the port type.
 */
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using System.Xml.Serialization;
using System;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Connection
{
    [Serializable]
    public class SerialPort : CommunicationPort
    {
    }
}
