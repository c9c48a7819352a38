/*
 * Keeps the open project's model-base entities in an in-memory list and raises events when that
 * list changes or when any held entity reports a property change. Add and Remove go through
 * AddRange and RemoveRange. Those update the list and the PropertyChanged subscriptions, mark the
 * repository dirty, and then raise CollectionChanged. Initialize loads entities without marking
 * the repository dirty. When a project closes, the repository is emptied and its dirty state is
 * reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;

using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Data.Private;
using TelriRa.AutomationPortal.IO;
using TelriRa.AutomationPortal.Project;
using TelriRa.AutomationPortal.Repository;
using TelriRa.CommonSystemServices.Assertion;

using Microsoft.Practices.Prism.Logging;

namespace TelriRa.AutomationPortal.Workspace.Private.Repositories
{
    [Export(typeof(IModelBaseRepository))]
    [Export(typeof(IModelBaseRepositoryInitializer))]
    internal class ModelBaseRepository : IModelBaseRepository, IModelBaseRepositoryInitializer
    {
        private readonly ILoggerFacade loggerFacade;
        private readonly IDirtyService dirtyService;
        /// <summary>
        /// Backing store in insertion order with no duplicate check, so an entity added twice is
        /// listed twice and subscribed twice.
        /// </summary>
        private readonly List<ModelBase> entities;

        /// <summary>
        /// Backing delegates for the two public events, raised only inside this class through Fire.
        /// </summary>
        private NotifyCollectionChangedEventHandler collectionChanged;
        private EventHandler<EntityPropertyChangedEventHandler<ModelBase>> entityPropertyChanged;

        [ImportingConstructor]
        public ModelBaseRepository(
            ILoggerFacade loggerFacade,
            IDirtyService dirtyService,
            IProjectAwareService projectAwareService)
        {
            this.loggerFacade = loggerFacade;
            this.dirtyService = dirtyService;

            this.entities = new List<ModelBase>();

            // Registers for project lifecycle callbacks, of which only ProjectClosed does any
            // work.
            projectAwareService.Register(this);
        }

        #region IRepository<ModelBase>

        public event EventHandler<EntityPropertyChangedEventHandler<ModelBase>> EntityPropertyChanged
        {
            add { this.entityPropertyChanged += value; }
            remove { this.entityPropertyChanged -= value; }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { this.collectionChanged += value; }
            remove { this.collectionChanged -= value; }
        }

        /// <summary>
        /// Loads the starting set. Unlike AddRange, it does not mark the repository dirty, so
        /// freshly loaded content counts as unchanged, but subscribers still get an Add
        /// notification listing every loaded entity.
        /// </summary>
        public void Initialize(IEnumerable<ModelBase> entities)
        {
            Assert.IsNotNull(entities, nameof(entities));

            // Materialized once so the same array feeds the log count, the list update and the
            // event, and a lazy input sequence is enumerated only once.
            var addedEntities = entities.ToArray();

            this.loggerFacade.Debug($"Number of initial model bases: {addedEntities.Length}.");

            this.OnEntitiesAdded(addedEntities);
            this.collectionChanged.Fire(
                this,
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedEntities));
        }

        /// <summary>
        /// Returns the live list, not a copy, so enumerating it while entities are added or removed
        /// trips the List enumerator's version check.
        /// </summary>
        public IEnumerable<ModelBase> GetAll()
        {
            return this.entities;
        }

        public IEnumerable<T> GetOfType<T>()
        {
            return this.entities.OfType<T>();
        }

        public IEnumerable<ModelBase> Get(Func<ModelBase, bool> predicate)
        {
            Assert.IsNotNull(predicate, nameof(predicate));

            // The filter runs lazily against the live list each time the result is enumerated.
            return this.entities.Where(predicate);
        }

        public void Add(ModelBase entity)
        {
            Assert.IsNotNull(entity, nameof(entity));

            // Reuses AddRange so that logging, dirty marking and the Add event are the same for
            // one entity as for many.
            this.AddRange(new[] { entity });
        }

        public void AddRange(IEnumerable<ModelBase> entities)
        {
            Assert.IsNotNull(entities, nameof(entities));

            var addedEntities = entities.ToArray();

            this.loggerFacade.Debug($"Number of added model bases: {addedEntities.Length}.");

            // The list is updated before the event fires, so handlers already find the new
            // entities in GetAll.
            this.OnEntitiesAdded(addedEntities);
            this.dirtyService.Set(this);
            this.collectionChanged.Fire(
                this,
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedEntities));
        }

        public void Remove(ModelBase entity)
        {
            Assert.IsNotNull(entity, nameof(entity));
            this.RemoveRange(new[] { entity });
        }

        public void RemoveRange(IEnumerable<ModelBase> entities)
        {
            Assert.IsNotNull(entities, nameof(entities));

            var removedModelBases = entities.ToArray();

            this.loggerFacade.Debug($"Number of removed model bases: {removedModelBases.Length}.");

            // List.Remove drops only the first match and ignores entities that are not held, yet
            // the event still reports every entity passed in.
            this.OnEntitiesRemoved(removedModelBases);
            this.dirtyService.Set(this);
            this.collectionChanged.Fire(
                this,
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedModelBases));
        }

        public void Clear()
        {
            this.loggerFacade.Debug("Clearing.");

            // A snapshot is needed because OnEntitiesRemoved modifies the list it would otherwise
            // be iterating.
            var removedModelBases = this.entities.ToArray();
            this.OnEntitiesRemoved(removedModelBases);
            this.dirtyService.Set(this);
            // Reset carries no item list, so listeners cannot tell which entities left.
            this.collectionChanged.Fire(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<ModelBase> GetEnumerator()
        {
            return this.entities.GetEnumerator();
        }
        #endregion

        #region IProjectAware
        public void ProjectOpened()
        {
        }

        public void ProjectClosing()
        {
        }

        public void ProjectClosed()
        {
            this.loggerFacade.Debug("Project Closing.");

            // Clear marks the repository dirty, so Reset must come after it. In the other order, a
            // closed project would stay flagged as changed.
            this.Clear();
            this.dirtyService.Reset(this);
        }
        #endregion

        private void OnEntitiesAdded(ModelBase[] entities)
        {
            foreach (var modelBase in entities)
            {
                this.entities.Add(modelBase);
                // Until removal, every property change on this entity is relayed through
                // OnEntityPropertyChanged.
                modelBase.PropertyChanged += this.OnEntityPropertyChanged;
            }
        }

        private void OnEntitiesRemoved(ModelBase[] entities)
        {
            foreach (var modelBase in entities)
            {
                this.entities.Remove(modelBase);
                modelBase.PropertyChanged -= this.OnEntityPropertyChanged;
            }
        }

        /// <summary>
        /// Relays a held entity's property change as EntityPropertyChanged and marks the repository
        /// dirty, so edits inside entities also count as unsaved changes.
        /// </summary>
        private void OnEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.entityPropertyChanged.Fire(
                this,
                new EntityPropertyChangedEventHandler<ModelBase>
                {
                    Entity = (ModelBase)sender,
                    PropertyChangedEventArgs = e
                });
            this.dirtyService.Set(this);
        }
    }
}
