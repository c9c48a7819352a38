using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Connection;
using System.Linq;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Repository;

namespace TelriRa.AutomationPortal.IOs
{
    /// <summary>
    /// Caches the pins found for each portal object. There is no per-entry expiry, and every
    /// invalidation empties the whole cache.
    /// </summary>
    [Export(typeof(IAvailableIOPinCache))]
    internal class AvailableIOPinCache : IAvailableIOPinCache
    {
        #region Private Members

        private readonly IDictionary<IPortalObject, IIOPin[]> cache;

        #endregion

        #region CTor.


        /// <summary>
        /// Creates the AvailableIOPinCache.
        /// </summary>
        [ImportingConstructor]
        public AvailableIOPinCache(IRepository<IPortalObject> databaseObjectRepository)
        {
            cache = new Dictionary<IPortalObject, IIOPin[]>();
            // The cache is only kept current through these two repository events. Both handlers
            // clear everything rather than single entries.
            databaseObjectRepository.EntityPropertyChanged += OnEntityPropertyChanged;
            databaseObjectRepository.CollectionChanged += OnPortalObjectsChanged;
        }

        #endregion

        #region Public

        /// <summary>
        /// Checks whether the portalObject is in cache.
        /// </summary>
        /// <param name="portalObject">The portal item in the cache.</param>
        /// <returns>returns whether the portalObject is in cache</returns>
        public bool Contains(IPortalObject portalObject)
        {
            return cache.ContainsKey(portalObject);
        }

        /// <summary>
        /// Gets all IIOPins for the portalObject. returns empty array if none is found.
        /// </summary>
        /// <param name="portalObject">The portal item in the cache.</param>
        public IEnumerable<IIOPin> GetIOPins(IPortalObject portalObject)
        {
            if (portalObject == null || !Contains(portalObject))
                return Enumerable.Empty<IIOPin>();
            return cache[portalObject];
        }

        /// <summary>
        /// Sets the IOPins to the portalObject.
        /// </summary>
        /// <param name="portalObject">The portal item in the cache.</param>
        public void SetIOPins(IPortalObject portalObject, IEnumerable<IIOPin> ioPins)
        {
            // ToArray stores a snapshot, so later changes to the caller's sequence never reach the
            // cache. Replaces any existing entry.
            cache[portalObject] = ioPins.ToArray();
        }
        #endregion


        #region EventHandlers

        private void OnPortalObjectsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {       
            // Adding or removing a connection or an IO slot can change any object's pins, so the
            // whole cache is dropped.
            if (HasImportantChanges(e.NewItems) || HasImportantChanges(e.OldItems))
                    cache.Clear();
        }

        private static bool HasImportantChanges(IList collection)
        {
            // A null list counts as no change. The event leaves NewItems or OldItems null for some
            // actions.
            return collection != null && (collection.OfType<IConnectionObject>().Any() || collection.OfType<IIOSlot>().Any());
        }

        private void OnEntityPropertyChanged(object sender, Data.Private.EntityPropertyChangedEventHandler<IPortalObject> e)
        {
            // Any property change on an IO node drops every entry, since pins are read from node
            // slots.
            if (e.Entity is IIONode)
            {
                cache.Clear();
            }
        }

        #endregion
    }
}
