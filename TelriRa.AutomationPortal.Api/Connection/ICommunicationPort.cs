/*
 * Defines the Custom connector type name and the observable port contract: name, connector type,
 * and enabled and visible flags.
 */
using System.ComponentModel;

namespace TelriRa.AutomationPortal.Api.Connection
{
    public static class CoreConnectorTypes
    {
        public const string Custom = "Custom";
    }

    public interface ICommunicationPort : INotifyPropertyChanged
    {
        string PortName { get; }

        string ConnectorType { get; }

        bool Enabled { get; }

        bool Visible { get; }
    }
}
