/*
 * View model for a connector that stores its position relative to its device.
 */
using System.Windows;

namespace TelriRa.AutomationPortal.Api.Connection
{
    public interface IConnectorViewModel
    {
        string Name { get; }

        IConnector Connector { get; }

        Point RelativePositionToDevice { get; set; }
    }
}
