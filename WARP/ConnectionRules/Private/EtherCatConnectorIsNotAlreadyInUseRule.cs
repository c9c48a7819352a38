/*
 * Blocks a new connection involving an EtherCAT connector when either endpoint is already used by
 * an existing Connection. Existing connections are read from the workspace model repository each
 * time the rule is evaluated.
 */
using System.ComponentModel.Composition;
using System.Linq;

using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Workspace;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using TelriRa.Localization;

namespace TelriRa.AutomationPortal.ConnectionRules.Private
{
    [Export(typeof(IConnectionRule))]
    class EtherCatConnectorIsNotAlreadyInUseRule : IConnectionRule
    {
        private readonly IModelBaseRepository _portalObjectRepository;

        [ImportingConstructor]
        public EtherCatConnectorIsNotAlreadyInUseRule(IModelBaseRepository portalObjectRepository)
        {
            _portalObjectRepository = portalObjectRepository;
        }

        public string GetErrorMessage(IConnector source, IConnector destination)
        {
            return string.Format(ApplicationTexts.EtherCatConnectorIsNotAlreadyInUseErrorFormat, source.Name, destination.Name);
        }

        public bool IsConnectionValid(IConnector source, IConnector destination)
        {
            // Pairs with no EtherCAT end are never checked for reuse. Once either end is EtherCAT,
            // both ends are checked, so an already connected peer of another type also fails.
            if (source.Type == "EtherCAT" || destination.Type == "EtherCAT")
            {
                if (IsInUse(source) || IsInUse(destination))
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsInUse(IConnector connector)
        {
            // A connector counts as in use when any stored Connection has it as source or
            // destination, matched on Id and Name together; connectors that share an Id but differ
            // in Name are treated as distinct.
            return _portalObjectRepository.GetOfType<Connection>().Any(connection => (connection.SourceConnector.Id == connector.Id && connection.SourceConnector.Name == connector.Name) || (connection.DestinationConnector.Id == connector.Id && connection.DestinationConnector.Name == connector.Name));
        }
    }
}
