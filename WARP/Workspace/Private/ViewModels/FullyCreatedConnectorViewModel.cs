/*
 * Presents a Connector and reports through IsInUse whether any Connection in the repository has it
 * at either end. The constructor subscribes to the repository's CollectionChanged, and each change
 * asks views to re-read IsInUse. OnDispose removes that subscription. A null repository is
 * allowed: nothing is subscribed and IsInUse stays false.
 */
using System.Collections.Specialized;
using System.Linq;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    internal class FullyCreatedConnectorViewModel : ConnectorViewModel
    {
        private readonly Connector connector;
        private readonly IModelBaseRepository modelBaseRepository;

        public FullyCreatedConnectorViewModel(IModelBaseRepository modelBaseRepository, Connector connector)
            : base(connector)
        {
            Assert.IsNotNull(connector, nameof(connector));

            this.modelBaseRepository = modelBaseRepository;
            if (this.modelBaseRepository != null)
            {
                this.modelBaseRepository.CollectionChanged += OnCollectionChanged;
            }
            this.connector = connector;
        }

        protected override void OnDispose()
        {
            if (modelBaseRepository != null)
            {
                // The repository's event holds a reference to this view model, so without this
                // removal the handler would keep firing after disposal.
                modelBaseRepository.CollectionChanged -= OnCollectionChanged;
            }
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // This is raised for every kind of collection change, not only those touching this
            // connector, and the string must match the IsInUse property name.
            FirePropertyChanged("IsInUse");
        }

        public string Type
        {
            get { return connector.Type; }
        }

        public bool IsInUse
        {
            get
            {
                if (modelBaseRepository == null)
                {
                    return false;
                }

                // A connection counts if its source or destination connector matches both the Id
                // and the Name inherited from ConnectorViewModel. Any single match is enough.
                return modelBaseRepository.GetOfType<Connection>().Any(c => (c.SourceConnector.Id == Id && c.SourceConnector.Name == Name) ||
                    (c.DestinationConnector.Id == Id && c.DestinationConnector.Name == Name));
            }
        }

        internal Connector Connector
        {
            get { return connector; }
        }

    }
}
