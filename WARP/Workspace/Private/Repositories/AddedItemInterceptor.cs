/*
 * Watches an item repository for added serial connection objects and passes each one whose two
 * endpoints both have a portal object to a station number validator. The class is a MEF export
 * whose constructor receives the logger, the repository and the validator. Hook subscribes to the
 * repository's collection-changed event and Unhook removes that subscription. Only Add
 * notifications are acted on; other collection changes are ignored.
 */
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Properties;
using Microsoft.Practices.Prism.Logging;
using System.Collections.Specialized;
using System.Linq;
using ComponentModel = System.ComponentModel.Composition;

namespace TelriRa.AutomationPortal.Workspace.Private.Repositories
{
    [ComponentModel.Export]
    internal class AddedItemInterceptor
    {
        /// <summary>
        /// Must also implement INotifyCollectionChanged, because Hook and Unhook cast it to that
        /// interface and the cast throws InvalidCastException otherwise.
        /// </summary>
        private readonly TelriRa.AutomationPortal.Api.Repository.IRepository<IPortalObject> itemRepository;
        private readonly ILoggerFacade logger;
        private readonly IStationNumberValidator stationNumberValidator;

        [ComponentModel.ImportingConstructor]
        public AddedItemInterceptor(ILoggerFacade logger,
            TelriRa.AutomationPortal.Api.Repository.IRepository<IPortalObject> itemRepository,
            IStationNumberValidator stationNumberValidator)
        {
            this.logger = logger;
            this.itemRepository = itemRepository;
            this.stationNumberValidator = stationNumberValidator;
        }

        public void Hook()
        {
            // Removing the handler before adding it means repeated Hook calls leave exactly one
            // subscription, so each addition is processed once.
            this.logger.Debug(Resources.AddedItemInterceptor.LogHookMessage, Resources.LogSource, Resources.AddedItemInterceptor.LogHookCategory);
            ((INotifyCollectionChanged)this.itemRepository).CollectionChanged -= this.ItemRepository_CollectionChanged;
            ((INotifyCollectionChanged)this.itemRepository).CollectionChanged += this.ItemRepository_CollectionChanged;
        }

        public void Unhook()
        {
            // Removing a handler that was never added does nothing, so Unhook is harmless before
            // Hook or when called twice.
            this.logger.Debug(Resources.AddedItemInterceptor.LogUnhookMessage, Resources.LogSource, Resources.AddedItemInterceptor.LogUnhookCategory);
            ((INotifyCollectionChanged)this.itemRepository).CollectionChanged -= this.ItemRepository_CollectionChanged;
        }

        private void ItemRepository_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Remove, Replace, Move and Reset fall through the switch without any processing.
                case NotifyCollectionChangedAction.Add:
                    {
                        // OfType drops every added item that is not a SerialConnectionObject, so
                        // an Add batch with no serial connections produces an empty array and no
                        // validator calls.
                        var connectionObjects = e.NewItems.OfType<SerialConnectionObject>().ToArray();
                        this.ProcessConnectionObjects(connectionObjects);

                        break;
                    }
            }
        }

        private void ProcessConnectionObjects(IConnectionObject[] connectionObjects)
        {
            for (int i = 0; i < connectionObjects.Length; i++)
            {
                var connectionObject = connectionObjects[i];

                // Connections with either endpoint lacking a portal object are skipped, so the
                // validator only ever receives connections whose both ends resolve.
                if (connectionObject.First.PortalObject is null
                    || connectionObject.Second.PortalObject is null)
                {
                    continue;
                }

                this.stationNumberValidator.SetValidStationNumber(connectionObject);
            }
        }
    }
}
