/*
 * Builds the connector view model for a portal object. When an existing Connection already has a
 * matching Connector, that same instance is reused. Otherwise a new Connector that belongs to no
 * connection is created.
 */
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    [Export(typeof(IFullyCreatedConnectorViewModelProvider))]
    internal class FullyCreatedConnectorViewModelProvider : IFullyCreatedConnectorViewModelProvider
    {
        private readonly IModelBaseRepository modelBaseRepository;

        [ImportingConstructor]
        public FullyCreatedConnectorViewModelProvider(IModelBaseRepository modelBaseRepository)
        {
            this.modelBaseRepository = modelBaseRepository;
        }

        IConnectorViewModel IFullyCreatedConnectorViewModelProvider.Provide(IPortalObject portalObject, string name, string type)
        {
            Assert.IsNotNull(portalObject, nameof(portalObject));

            // Flattens every Connection into its two ends, then takes the first end whose
            // PortalObject compares equal by == and whose Name and Type match exactly. For
            // example, two connections at the same port both yield that port's Connector, and the
            // first one found is used.
            var connector = modelBaseRepository.GetOfType<Connection>().SelectMany(c => new[] { c.SourceConnector, c.DestinationConnector }).FirstOrDefault(c => c.PortalObject == portalObject && c.Name == name && c.Type == type);
            if (connector == null)
            {
                connector = new Connector { PortalObject = portalObject, Name = name, Type = type };
            }

            // The repository is passed on so the view model can work out IsInUse and follow
            // collection changes.
            return new FullyCreatedConnectorViewModel(modelBaseRepository, connector);
        }
    }
}
