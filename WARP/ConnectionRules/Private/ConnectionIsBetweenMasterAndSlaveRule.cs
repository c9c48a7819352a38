/*
 * Validates a proposed connection by asking the injected protocol negotiator whether any protocol
 * can link the two connectors, and exempts RobotApi connectors from that check. When validation
 * fails, GetErrorMessage builds the message by placing both connector names between three
 * localized fragments.
 */
using System.ComponentModel.Composition;

using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.Localization;

namespace TelriRa.AutomationPortal.ConnectionRules.Private
{
    [Export(typeof(IConnectionRule))]
    class ConnectionIsBetweenMasterAndSlaveRule : IConnectionRule
    {
        private readonly IProtocolNegotiator _protocolNegotiator;

        [ImportingConstructor]
        public ConnectionIsBetweenMasterAndSlaveRule(IProtocolNegotiator protocolNegotiator)
        {
            _protocolNegotiator = protocolNegotiator;
        }

        public string GetErrorMessage(IConnector source, IConnector destination)
        {
            return ApplicationTexts.ConnectionIsNotAMasterSlaveConnectionErrorFormat1 +
                source.Name +
                ApplicationTexts.ConnectionIsNotAMasterSlaveConnectionErrorFormat2 +
                destination.Name +
                ApplicationTexts.ConnectionIsNotAMasterSlaveConnectionErrorFormat3;
        }

        public bool IsConnectionValid(IConnector source, IConnector destination)
        {
            // A RobotApi connector on either end passes without any protocol negotiation.
            if (source.Type == "RobotApi" || destination.Type == "RobotApi")
            {
                return true;
            }

            // The portal objects are cast with 'as', so an object that is not connectable reaches
            // the negotiator as null; only a non-null protocol counts as valid.
            return _protocolNegotiator.GetProtocol(source.Name, source.PortalObject as IConnectablePortalObject, destination.Name, destination.PortalObject as IConnectablePortalObject) != null;
        }
    }
}
