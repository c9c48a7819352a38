/*
 * Keeps one object per service type for each identified context. It creates that object on first
 * request through the first imported factory that serves the service type for the context's
 * runtime type, and disposes it on purge. GetAssociated checks the per-Id store first, then calls
 * find, which looks in a cache of factories keyed by service type and concrete context type before
 * scanning the list. Objects are stored by context Id, so two contexts with the same Id share
 * them. The Purge overloads dispose any stored IDisposable objects and drop their entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.AssociatedObject;

namespace TelriRa.AutomationPortal.AssociatedObject
{
    [Export(typeof(IAssociatedObjectService))]
    [Export(typeof(IAssociatedObjectCleaner))]
    sealed class AssociatedObjectService : IAssociatedObjectService, IAssociatedObjectCleaner
    {
        /// <summary>
        /// Dictionary key pairing a service type with a concrete context type; Equals needs both
        /// types to match.
        /// </summary>
        private sealed class Key
        {
            private readonly Type _contextType;
            private readonly Type _serviceType;
            public Key(Type serviceType, Type contextType)
            {
                _serviceType = serviceType;
                _contextType = contextType;
            }
            public override bool Equals(Object obj)
            {
                var other = obj as Key;
                return !ReferenceEquals(null, other) &&
                    other._serviceType == _serviceType && 
                    other._contextType == _contextType;
            }
            public override Int32 GetHashCode()
            {
                // XOR gives the same hash when the two types are swapped, but Equals still tells
                // such keys apart, so lookups stay correct.
                return _serviceType.GetHashCode() ^ _contextType.GetHashCode();
            }
        }
        /// <summary>
        /// Factories in the order the importer supplied them, copied once at construction; Find
        /// returns the first one that matches.
        /// </summary>
        private readonly List<IAssociatedObjectFactory> _factories;
        /// <summary>
        /// Holds only successful lookups, so a context type that no factory serves is scanned again
        /// on every call.
        /// </summary>
        private readonly Dictionary<Key, IAssociatedObjectFactory> _factoryCache = new Dictionary<Key, IAssociatedObjectFactory>();
        /// <summary>
        /// Maps a context Id to a map from service type to the created object, so each Id holds at
        /// most one object per service type.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<Type, Object>> _associatedObjects = new Dictionary<Guid, Dictionary<Type, Object>>();
        #region METHODS
        [ImportingConstructor]
        public AssociatedObjectService([ImportMany]IEnumerable<IAssociatedObjectFactory> factories)
        {
            _factories = factories.ToList();
        }
        /// <summary>
        /// The <typeparamref name="TService"/> object associated with <paramref name="context"/>: the one made before,
        /// else a new one from the first factory that makes it for the context's type (null when none does).
        /// </summary>
        public TService GetAssociated<TService>(IIdentifiable context) where TService : class
        {
            var associated = GetAssociatedObject<TService>(context);
            // A null context skips creation and returns null. If no factory matches, or the
            // factory returns something that is not a TService, associated is null and nothing is
            // stored, so the next call tries again.
            if (associated == null && context != null)
            {
                associated = find<TService>(context)?.CreateAssociatedObject(context) as TService;
                AddAssociatedObject(context, associated);
            }

            return associated;
        }
        #endregion
        #region IAssociatedObjectCleaner

        void IAssociatedObjectCleaner.Purge(IIdentifiable[] contexts)
        {
            Purge(contexts);
        }
        void IAssociatedObjectCleaner.Purge()
        {
            // Purge() only disposes while it enumerates the keys and leaves the dictionary alone;
            // clearing afterwards avoids changing the collection during the loop.
            Purge();
            _associatedObjects.Clear();
        }

        void IAssociatedObjectCleaner.Purge<TService>(IIdentifiable context)
        {
            // Removes just this one service entry; the context's inner dictionary stays even when
            // it becomes empty. A null context throws here.
            if (_associatedObjects.TryGetValue(context.Id, out var objects) && objects.TryGetValue(typeof(TService), out var item))
            {
                (item as IDisposable)?.Dispose();
                objects.Remove(typeof(TService));
            }
        }

        #endregion
        private IAssociatedObjectFactory find<TService>(IIdentifiable context)
        {
            // Keyed by the runtime type, so each derived context type gets its own cache entry
            // even when a base type's factory serves it.
            var contextType = context.GetType();
            var key = new Key(typeof(TService), contextType);
            IAssociatedObjectFactory factory;
            if (_factoryCache.TryGetValue(key, out factory))
            {
                return factory;
            }
            if ((factory = Find<TService>(contextType)) != null)
            {
                _factoryCache.Add(key, factory);
            }

            return factory;
        }

        private IAssociatedObjectFactory Find<TService>(Type contextType)
        {
            return _factories.FirstOrDefault(u => u.ServiceType == typeof(TService) && u.ImplementOnBehalfOf(contextType));
        }

        private void AddAssociatedObject<TContext>(IIdentifiable context, TContext o) where TContext : class 
        {

            // do/while(false) acts as a block that break can leave early; nothing is stored when
            // the context or the object is null.
            do
            {
                if (ReferenceEquals(null, context) || ReferenceEquals(null, o))
                {
                    break;
                }
                // Dictionary.Add throws if this service type is already stored for the Id;
                // GetAssociated only calls this after a lookup miss.
                if (_associatedObjects.ContainsKey(context.Id))
                    _associatedObjects[context.Id].Add(typeof(TContext),o);
                else
                   _associatedObjects.Add(context.Id, new Dictionary<Type, object>() { { typeof(TContext), o } });

            } while (false);
        }

        private TContext GetAssociatedObject<TContext>(IIdentifiable context) where TContext : class 
        {
            Dictionary<Type, object> associatedNodes;
            Type serviceType = null;
            do
            {
                if (ReferenceEquals(null, context))
                    break;

                if (!_associatedObjects.ContainsKey(context.Id))
                    break;

                serviceType = typeof(TContext);
                associatedNodes = _associatedObjects[context.Id];

                if (!associatedNodes.ContainsKey(serviceType))
                    break;

                return  associatedNodes[serviceType] as TContext;

            } while (false);

            return default(TContext);
        }

        /// <summary>
        /// Each element must be non-null; its objects are disposed first, and then its whole entry
        /// is removed.
        /// </summary>
        private void Purge(params IIdentifiable[] ids)
        {
            foreach (var id in ids)
            {
                Purge(id.Id);
                _associatedObjects.Remove(id.Id);
            }
        }

        private void Purge()
        {
            foreach (var id in _associatedObjects.Keys)
            {
                Purge(id);
            }
        }

        /// <summary>
        /// Disposes only and leaves removing the entry to the caller; an Id with no entry is
        /// ignored.
        /// </summary>
        private void Purge(Guid id)
        {
            if (!_associatedObjects.ContainsKey(id))
                return;

            var items = _associatedObjects[id].Values;

            foreach (var item in items.Where(item => item is IDisposable))
            {
                ((IDisposable)item).Dispose();   
            }
        }
    }
}
