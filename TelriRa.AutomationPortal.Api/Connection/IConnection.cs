/*
 * Contract for a link between a source connector and a destination connector, with a settable
 * portal object.
 */
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.Api.Connection
{
    public interface IConnection
    {
        IConnector SourceConnector { get; }

        IConnector DestinationConnector { get; }

        IPortalObject PortalObject { get; set; }
    }
}
