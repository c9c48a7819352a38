/*
 * Keeps an in-memory, ordered list of portal objects and reports every change to it. Add,
 * AddRange, Remove and RemoveRange each go through AddEntities or RemoveEntities, which keep the
 * list and each entity's PropertyChanged subscription in step. They then mark the repository dirty
 * and raise CollectionChanged. Property changes on stored entities are passed on as
 * EntityPropertyChanged and also mark it dirty. Initialize loads entities without marking dirty,
 * opening a project clears the dirty flag, and closing one empties the list.
 */
namespace TelriRa.AutomationPortal.Data.Private
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using TelriRa.AutomationPortal.Api.AssociatedObject;
    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Logging;
    using TelriRa.AutomationPortal.Api.Repository;
    using TelriRa.AutomationPortal.IO;
    using TelriRa.AutomationPortal.Project;
    using TelriRa.AutomationPortal.Properties;
    using TelriRa.AutomationPortal.Repository;
    using TelriRa.CommonSystemServices.Assertion;
    using TelriRa.Common.Project;

    /// <summary>Represents a repository of entities.</summary>
    [Export(typeof(IRepository<IPortalObject>))]
    [Export(typeof(IRepositoryInitializer<IPortalObject>))]
    internal class PortalObjectRepository
        : IRepositoryInitializer<IPortalObject>, IRepository<IPortalObject>, INotifyCollectionChanged, INotifyEntityPropertyChanged<IPortalObject>, IProjectAware
    {
        private readonly ILoggerFacade logger;
        private readonly IDirtyService dirtyService;

        /// <summary>
        /// Holds the entities in insertion order, and AddEntities keeps each Id non-empty and
        /// unique. GetAll hands out this list itself, so callers see later additions and removals.
        /// </summary>
        private readonly List<IPortalObject> repository;

        /// <summary>
        /// Backing delegates for the explicit event accessors, raised through Fire.
        /// </summary>
        private NotifyCollectionChangedEventHandler collectionChanged;
        private EventHandler<EntityPropertyChangedEventHandler<IPortalObject>> entityPropertyChanged;

        /// <summary>Initializes a new instance of the <see cref="PortalObjectRepository" /> class.</summary>
        /// <param name="logger">The logger to use.</param>
        /// <param name="dirtyService">The dirty service to use.</param>
        /// <param name="projectAwareService">The project aware service to use.</param>
        [ImportingConstructor]
        public PortalObjectRepository(
            ILoggerFacade logger,
            IDirtyService dirtyService,
            IProjectAwareService projectAwareService)
        {
            this.logger = logger;

            this.repository = new List<IPortalObject>();
            this.dirtyService = dirtyService;

            // Registers itself with the project-aware service, passing this instance as the
            // IProjectAware.
            projectAwareService.Register(this);
        }

        /// <inheritdoc />
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { this.collectionChanged += value; }
            remove { this.collectionChanged -= value; }
        }

        /// <inheritdoc />
        public event EventHandler<EntityPropertyChangedEventHandler<IPortalObject>> EntityPropertyChanged
        {
            add { this.entityPropertyChanged += value; }
            remove { this.entityPropertyChanged -= value; }
        }

        /// <inheritdoc />
        public void Initialize(IEnumerable<IPortalObject> entities)
        {
            Assert.IsNotNull(entities, nameof(entities));

            // Turns the input into an array once, so the logged count, the added entities and the
            // list carried by the event all come from the same items, even when the input is a
            // lazy sequence.
            entities = entities.ToArray();

            this.logger.Debug(
                "Repository is initialized with {0} entities.".InvariantFormat(entities.Count()),
                "Repositories",
                Resources.SystemServicesComponentId);

            // Unlike AddRange, no dirtyService.Set follows, so loading the initial entities leaves
            // the repository clean.
            this.AddEntities(entities);
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<IPortalObject>(entities)));
        }

        /// <inheritdoc />
        public IEnumerable<IPortalObject> GetAll()
        {
            return this.repository;
        }

        /// <inheritdoc />
        public IEnumerable<T> GetOfType<T>()
        {
            return this.repository.OfType<T>();
        }

        /// <inheritdoc />
        public IEnumerable<IPortalObject> Get(Func<IPortalObject, bool> predicate)
        {
            // Deferred: the predicate runs only when the result is enumerated, against the list
            // contents at that time.
            return this.repository.Where(predicate);
        }

        /// <inheritdoc />
        public void Add(IPortalObject entity)
        {
            Assert.IsNotNull(entity, nameof(entity));

            // Wraps the single entity in an array so that logging, dirty marking and the Add event
            // all go through the one AddRange path.
            this.AddRange(new[] { entity });
        }

        /// <inheritdoc />
        public void AddRange(IEnumerable<IPortalObject> entities)
        {
            Assert.IsNotNull(entities, nameof(entities));

            entities = entities.ToArray();

            this.logger.Debug(
                "{0} entities are added to repository.".InvariantFormat(entities.Count()),
                "Repositories",
                Resources.SystemServicesComponentId);

            this.AddEntities(entities);
            // Dirty is set before the event is raised, so handlers already see the repository as
            // changed.
            this.dirtyService.Set(this);
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<IPortalObject>(entities)));
        }

        /// <inheritdoc />
        public void Remove(IPortalObject entity)
        {
            Assert.IsNotNull(entity, nameof(entity));

            this.RemoveRange(new[] { entity });
        }

        /// <inheritdoc />
        public void RemoveRange(IEnumerable<IPortalObject> entities)
        {
            Assert.IsNotNull(entities, nameof(entities));

            entities = entities.ToArray();

            this.logger.Debug(
                "{0} entities are removed from repository.".InvariantFormat(entities.Count()),
                "Repositories",
                Resources.SystemServicesComponentId);

            // Removing an entity that is not in the list leaves the list unchanged. The entity is
            // still unsubscribed, the repository is still marked dirty, and the entity is still
            // reported in the Remove event.
            this.RemoveEntities(entities);
            this.dirtyService.Set(this);
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new List<IPortalObject>(entities)));
        }

        /// <inheritdoc />
        public void Clear()
        {
            this.logger.Debug("Removing all enties from repository.", "Repositories", Resources.SystemServicesComponentId);

            // Passing the live list works because RemoveEntities copies it with ToArray before
            // removing anything. Enumerating the list directly while removing from it would throw
            // InvalidOperationException.
            this.RemoveEntities(this.repository);
            this.dirtyService.Set(this);
            // A Reset event carries no item list, so handlers must re-read the repository rather
            // than look for the removed entities.
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <inheritdoc />
        public IEnumerator<IPortalObject> GetEnumerator()
        {
            return this.repository.GetEnumerator();
        }

        /// <inheritdoc />
        public void ProjectOpened()
        {
            // Opening a project clears this repository's dirty flag.
            this.dirtyService.Reset(this);
        }

        /// <inheritdoc />
        public void ProjectClosing()
        {
        }

        /// <inheritdoc />
        public void ProjectClosed()
        {
            this.logger.Debug("Reset the data.", "Repositories", Resources.SystemServicesComponentId);

            this.Clear();
            // Clear marks the repository dirty, so Reset must come after it. Swapping the two
            // calls would leave a closed, empty repository flagged as dirty.
            this.dirtyService.Reset(this);
        }

        /// <summary>
        /// Each entity needs a non-empty Id that is not already in the list. Entities are checked
        /// and added one at a time, so a batch holding two objects with the same Id fails at the
        /// second one, after the first is already stored. Each entity is then subscribed, so its
        /// property changes reach OnEntityPropertyChanged.
        /// </summary>
        private void AddEntities(IEnumerable<IPortalObject> entities)
        {
            var portalObjects = entities.ToArray();
            for (int ix = 0; ix < portalObjects.Length; ++ix)
            {
                var entity = portalObjects[ix];
                Assert.IsFalse(entity.Id == Guid.Empty);
                Assert.IsFalse(this.repository.Any(e => e.Id == entity.Id));

                this.repository.Add(entity);

                entity.PropertyChanged += this.OnEntityPropertyChanged;
            }
        }

        /// <summary>
        /// Unsubscribes with the same method group that AddEntities added, so a removed entity no
        /// longer raises EntityPropertyChanged or marks the repository dirty.
        /// </summary>
        private void RemoveEntities(IEnumerable<IPortalObject> objects)
        {
            var portalObjects = objects.ToArray();
            for (int ix = 0; ix < portalObjects.Length; ++ix)
            {
                var entity = portalObjects[ix];
                this.repository.Remove(entity);

                entity.PropertyChanged -= this.OnEntityPropertyChanged;
            }
        }

        /// <summary>
        /// The sender must be a stored entity, because it is cast to IIdentifiable for the log and
        /// to IPortalObject for the passed-on arguments. After the event is passed on, the
        /// repository is marked dirty, so any property change on a stored entity counts as an
        /// unsaved change.
        /// </summary>
        private void OnEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.logger.Debug("Property '{0}' changed via repository.".InvariantFormat(((IIdentifiable)sender).Id), "Repositories", Resources.SystemServicesComponentId);

            var changedEventArgs =
                new EntityPropertyChangedEventHandler<IPortalObject>
                {
                    Entity = (IPortalObject)sender,
                    PropertyChangedEventArgs = e
                };
            this.OnEntityPropertyChanged(changedEventArgs);

            this.dirtyService.Set(this);
        }

        /// <summary>
        /// Raised with the repository as sender by Initialize, AddRange, RemoveRange and Clear,
        /// each time after the list has already been updated.
        /// </summary>
        private void OnCollectionChanged(NotifyCollectionChangedEventArgs changedEventArgs)
        {
            this.collectionChanged.Fire(this, changedEventArgs);
        }

        /// <summary>
        /// The repository is the sender here too, while the changed entity travels in the Entity
        /// property of the arguments.
        /// </summary>
        private void OnEntityPropertyChanged(EntityPropertyChangedEventHandler<IPortalObject> entityPropertyChangedEventArgs)
        {
            this.entityPropertyChanged.Fire(this, entityPropertyChangedEventArgs);
        }
    }
}
