/*
 * Exposes a Connector to UI automation under the class name Connector, with an automation id built
 * from the connector view model in its DataContext.
 */
using System.Windows.Automation.Peers;
using TelriRa.AutomationPortal.Api.Connection;

namespace TelriRa.AutomationPortal.Workspace.Private.Controls
{
    public class ConnectorAutomationPeer : FrameworkElementAutomationPeer
    {
        public ConnectorAutomationPeer(Connector owner) : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            return "Connector";
        }

        protected override string GetAutomationIdCore()
        {
            var connectorViewModel = (Owner as Connector)?.DataContext as IConnectorViewModel;
            var portalObjectName = connectorViewModel?.Connector.PortalObject.Name;
            var connectorName = connectorViewModel?.Name;

            if (!string.IsNullOrEmpty(connectorName))
            {
                // For example a portal object named Pump with connector In gives
                // Pump_Connector_In; without a connector name the id is empty.
                return portalObjectName + "_Connector_" + connectorName;
            }

            return string.Empty;
        }
    }
}
