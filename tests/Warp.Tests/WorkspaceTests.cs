/*
 * Checks undo, project data, busy locks, associated objects, deserializer version selection,
 * display-mode storage, the model repository and mutator chaining. Each fact builds the real
 * service with small nested classes written against the interface it needs. Repository and Locator
 * let UndoAdd and UndoDelete reach a plain list through the global ServiceLocator, which is why
 * the class shares the ServiceLocator collection with other tests that replace that global.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.ServiceLocation;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.BusyLockService;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.AutomationPortal.Api.Workspace;
using TelriRa.AutomationPortal.AssociatedObject;
using TelriRa.AutomationPortal.BusyLockService;
using TelriRa.AutomationPortal.Data.Private;
using TelriRa.AutomationPortal.Data.Private.PortalObjectSerialization.Concrete;
using TelriRa.AutomationPortal.IO;
using TelriRa.AutomationPortal.Project;
using TelriRa.AutomationPortal.Undo;
using TelriRa.AutomationPortal.Undo.Private;
using TelriRa.AutomationPortal.Undo.UndoUnits;
using TelriRa.AutomationPortal.Workspace;
using TelriRa.AutomationPortal.Workspace.Private.Repositories;
using TelriRa.AutomationPortal.Workspace.Private.Services;
using TelriRa.Common.Project;
using Xunit;

namespace Warp.Tests
{
    /// <summary>Workspace, data, undo, busy lock and associated objects.</summary>
    [Collection("ServiceLocator")]
    public class WorkspaceTests
    {
        [Fact]
        public void UndoAndRedoMoveUnitsBetweenTheStacksAndReportTheUndoneUnit()
        {
            IUndoService undo = new UndoService();
            var undone = new List<IUndoUnit>();
            undo.Undid += (s, e) => undone.Add(e.UndoUnit);
            // The undo stack now holds first, with second registered on top of it.
            var first = new Unit("first", undo);
            undo.RegisterUndoUnit(first);
            undo.RegisterUndoUnit(new Unit("second", undo));

            // Undoing second raises Undid, and the copy it registers becomes the redo entry.
            undo.Undo();
            Assert.Equal("second", undone.Single().UndoDescription);
            Assert.Equal("second", undo.RedoDescription);

            // Redo runs the copy, whose own copy returns to the undo stack. Redo does not raise
            // Undid: the list still holds one entry until Undo(2) below adds two.
            undo.Redo();
            // UndoDescriptions lists the newest entry first.
            Assert.Equal(new[] { "second", "first" }, undo.UndoDescriptions());
            Assert.False(undo.IsRedoAvailable());

            // Undo(2) undoes second and then first, raising Undid for each and emptying the undo
            // stack.
            undo.Undo(2);
            Assert.Equal(new[] { "second", "second", "first" }, undone.Select(u => u.UndoDescription));
            Assert.False(undo.IsUndoAvailable());
        }

        [Fact]
        public void ACompoundUnitUndoesItsUnitsAsOneInReverseOrder()
        {
            IUndoService undo = new UndoService();
            var log = new List<string>();
            // The handle returned by OpenParentUndo closes the compound. The units registered in
            // between become its children.
            var parent = undo.OpenParentUndo("move");
            // With no undo service, these units only log when undone and register nothing.
            undo.RegisterUndoUnit(new Unit("a", null, log));
            undo.RegisterUndoUnit(new Unit("b", null, log));
            undo.CloseParentUndo(parent);

            // Both children show up as the single entry "move".
            Assert.Equal(new[] { "move" }, undo.UndoDescriptions());
            undo.Undo();
            // The child registered last is undone first.
            Assert.Equal(new[] { "b", "a" }, log);
        }

        [Fact]
        public void UndoingAnAddOrADeleteChangesTheProjectData()
        {
            var repository = new Repository();
            // The Locator returns this Repository for any requested type, so whatever the undo
            // units look up through the global ServiceLocator resolves to it.
            ServiceLocator.SetLocatorProvider(() => new Locator(repository));
            var model = new Connector();
            repository.Add(model);

            ((IUndoUnit)new UndoAdd("add", new List<ModelBase> { model }, null)).Undo();
            // Undoing the add removes the model from the repository.
            Assert.Empty(repository.GetAll());

            ((IUndoUnit)new UndoDelete("delete", new List<ModelBase> { model }, null)).Undo();
            // Undoing the delete puts back the same instance, not a copy.
            Assert.Same(model, repository.GetAll().Single());
        }

        [Fact]
        public void BusyLockHoldsDifferentAreasAtOnceAndRefusesABookedOne()
        {
            var service = new BusyLockService();
            // The lock is held until the returned object is disposed.
            var building = service.Get(typeof(WorkspaceTests), BusyLockArea.Building);
            // A second area is held at the same time, under another owner type.
            service.Get(typeof(string), BusyLockArea.InstallingPackage);

            Assert.True(service.IsBusy(BusyLockArea.Building));
            Assert.False(service.IsBusy(BusyLockArea.FileSystem));
            // Building is already held, so a new request for it throws, whatever the owner.
            Assert.Throws<BusyLockException>(() => service.Get(typeof(string), BusyLockArea.Building));

            // Disposing frees only Building. InstallingPackage stays held.
            building.Dispose();
            Assert.False(service.IsBusy(BusyLockArea.Building));
            // The area-less Get throws while InstallingPackage is still held. It succeeds below
            // once ReleaseAll has cleared every area.
            Assert.Throws<BusyLockException>(() => service.Get(typeof(WorkspaceTests)));
            service.ReleaseAll();

            using (service.Get(typeof(WorkspaceTests)))
            {
                // The area-less Get books FileSystem.
                Assert.True(service.IsBusy(BusyLockArea.FileSystem));
            }

            // Leaving the using block frees the last area, and IsBusy without an area then reports
            // false.
            Assert.False(service.IsBusy());
        }

        [Fact]
        public void AssociatedObjectsAreMadeOnceAndPurgedPerService()
        {
            var factory = new Factory();
            // The factory claims Disposable for Identifiable sources only.
            var service = new AssociatedObjectService(new[] { factory });
            var context = new Identifiable { Id = Guid.NewGuid() };

            var first = service.GetAssociated<Disposable>(context);
            // A second request for the same context answers the cached instance.
            Assert.Same(first, service.GetAssociated<Disposable>(context));
            // No factory offers string, so the answer is null.
            Assert.Null(service.GetAssociated<string>(context));

            ((IAssociatedObjectCleaner)service).Purge<string>(context);
            // Purging another service type leaves the Disposable alive.
            Assert.False(first.Disposed);
            ((IAssociatedObjectCleaner)service).Purge<Disposable>(context);
            // Purging its own type disposes the cached object.
            Assert.True(first.Disposed);
            // The next request goes back to the factory, which makes the count two.
            Assert.NotSame(first, service.GetAssociated<Disposable>(context));
            Assert.Equal(2, factory.Made);
        }

        [Fact]
        public void ExactlyOneDeserializerReadsEachProjectVersion()
        {
            var old = new PortalObjectArrayDeserializationProvider(null);
            var current = new SerializablePortalObjectArrayDeserializationProvider(null);
            // Both checks are asked with an application version of 2.0.
            var application = new Version(2, 0);

            foreach (var version in new[] { new Version(1, 12, 9), new Version(1, 13), new Version(1, 14, 2) })
            {
                // XOR: exactly one provider must claim each version. A version claimed by both or
                // by neither fails.
                Assert.True(old.SupportsVersion(application, version) ^ current.SupportsVersion(application, version));
            }

            // This pins 1.12.9 to the old provider. The loop alone would still pass if the two
            // providers swapped.
            Assert.True(old.SupportsVersion(application, new Version(1, 12, 9)));
        }

        [Fact]
        public void TheDisplayModeIsKeptInTheUserSettings()
        {
            // In-memory settings, which start empty.
            var settings = new UserSettings();
            IWorkspaceDisplayModeService service = new WorkspaceDisplayModeService(settings);
            // Empty settings give the Normal mode.
            Assert.Equal(DisplayMode.Normal, service.Mode);

            service.ToggleMode();

            // A fresh service over the same settings reads Detailed, so the toggle must have
            // written the mode to the settings.
            Assert.Equal(DisplayMode.Detailed, new WorkspaceDisplayModeService(settings).Mode);
        }

        [Fact]
        public void ModelRepositoryTellsChangesAndEmptiesWhenTheProjectCloses()
        {
            var dirty = new Dirty();
            // The logger and the project-aware service do nothing. Dirty records Set and Reset
            // calls.
            var repository = new ModelBaseRepository(new Logger(), dirty, new ProjectAware());
            var actions = new List<NotifyCollectionChangedAction>();
            repository.CollectionChanged += (s, e) => actions.Add(e.Action);
            var model = new Connector();

            // Add raises one Add event and marks the project dirty through Set.
            repository.Add(model);
            Assert.Same(model, repository.GetOfType<Connector>().Single());
            Assert.True(dirty.IsDirty);

            // ProjectClosed empties the repository with one Reset event and clears the dirty flag.
            repository.ProjectClosed();
            Assert.Empty(repository.GetAll());
            Assert.False(dirty.IsDirty);
            // Exactly these two events, in this order.
            Assert.Equal("Add,Reset", string.Join(",", actions));
        }

        [Fact]
        public void TheCreatedMutatorsRunUntilOneRefuses()
        {
            var log = new List<string>();
            var service = new PortalObjectMutatorService(new[]
            {
                new Mutator("a", true, true, log), new Mutator("skipped", false, true, log), new Mutator("b", true, false, log), new Mutator("c", true, true, log),
            });

            // Result does not wait, since every mutator returns a completed task. a runs and
            // accepts; skipped is never asked because Supports is false; b refuses, so the service
            // answers false and c never runs.
            Assert.False(service.MutateOnCreatedAsync(null).Result);
            Assert.Equal(new[] { "a", "b" }, log);
        }

        private sealed class Mutator : IPortalObjectMutator
        {
            /// <summary>
            /// Only MutateOnCreatedAsync writes the name to the log.
            /// </summary>
            private readonly string name;
            /// <summary>
            /// The answer Supports gives for any object.
            /// </summary>
            private readonly bool supports;
            /// <summary>
            /// The result of MutateOnCreatedAsync, where false stops the chain.
            /// </summary>
            private readonly bool accepts;
            private readonly List<string> log;

            public Mutator(string name, bool supports, bool accepts, List<string> log)
            {
                this.name = name;
                this.supports = supports;
                this.accepts = accepts;
                this.log = log;
            }

            public bool Supports(IPortalObject portalObject) => supports;

            public Task<bool> MutateOnCreatedAsync(IPortalObject portalObject)
            {
                log.Add(name);
                return Task.FromResult(accepts);
            }

            /// <summary>
            /// The other hooks complete at once and log nothing, so the log shows only created-hook
            /// calls.
            /// </summary>
            public Task MutateOnCreateAsync(IPortalObject portalObject) => Task.CompletedTask;

            public Task MutateOnLoadAsync(IPortalObject portalObject) => Task.CompletedTask;

            public Task MutateOnPasteAsync(IPortalObject portalObject) => Task.CompletedTask;

            public Task MutateOnImportAsync(IPortalObject portalObject) => Task.CompletedTask;

            public Task MutateOnVersionChangeAsync(IPortalObject portalObject, bool preVersionChange) => Task.CompletedTask;
        }

        private sealed class Unit : IUndoUnit
        {
            /// <summary>
            /// When this is null, Undo only logs, as the compound test needs.
            /// </summary>
            private readonly IUndoService undo;
            /// <summary>
            /// When this is null, Undo logs nothing.
            /// </summary>
            private readonly List<string> log;

            public Unit(string description, IUndoService undo, List<string> log = null)
            {
                UndoDescription = description;
                this.undo = undo;
                this.log = log;
            }

            public string UndoDescription { get; set; }

            /// <summary>Logs itself and, like the portal's units, registers its opposite (which goes on the other stack).</summary>
            public void Undo()
            {
                log?.Add(UndoDescription);
                undo?.RegisterUndoUnit(new Unit(UndoDescription, undo));
            }

            /// <summary>
            /// A false Merge keeps each registration as its own stack entry.
            /// </summary>
            public bool Merge(IUndoUnit previousUndoUnit) => false;

            /// <summary>
            /// A true result here lets every unit onto the undo stack.
            /// </summary>
            public bool ShouldBeAddedToUndoStack(IUndoUnit previousUndoUnit) => true;
        }

        private sealed class Repository : IModelBaseRepository
        {
            /// <summary>
            /// The repository's whole content, in insertion order.
            /// </summary>
            private readonly List<ModelBase> items = new List<ModelBase>();

            /// <summary>
            /// This event and EntityPropertyChanged are never raised.
            /// </summary>
            public event NotifyCollectionChangedEventHandler CollectionChanged;

            public event EventHandler<EntityPropertyChangedEventHandler<ModelBase>> EntityPropertyChanged;

            public IEnumerable<ModelBase> GetAll() => items;

            public IEnumerable<T> GetOfType<T>() => items.OfType<T>();

            public IEnumerable<ModelBase> Get(Func<ModelBase, bool> predicate) => items.Where(predicate);

            public void Add(ModelBase entity) => items.Add(entity);

            public void AddRange(IEnumerable<ModelBase> entities) => items.AddRange(entities);

            public void Remove(ModelBase entity) => items.Remove(entity);

            /// <summary>
            /// Removes each held item that the given sequence contains, by its default equality.
            /// </summary>
            public void RemoveRange(IEnumerable<ModelBase> entities) => items.RemoveAll(entities.Contains);

            public void Clear() => items.Clear();

            public IEnumerator<ModelBase> GetEnumerator() => items.GetEnumerator();

            /// <summary>
            /// The project hooks are left empty because the undo test never opens or closes a
            /// project.
            /// </summary>
            public void ProjectOpened()
            {
            }

            public void ProjectClosing()
            {
            }

            public void ProjectClosed()
            {
            }
        }

        private sealed class Locator : IServiceLocator
        {
            /// <summary>
            /// The single object returned for every request.
            /// </summary>
            private readonly object service;

            public Locator(object service) => this.service = service;

            public object GetService(Type serviceType) => service;

            public object GetInstance(Type serviceType) => service;

            public object GetInstance(Type serviceType, string key) => service;

            public IEnumerable<object> GetAllInstances(Type serviceType) => new[] { service };

            /// <summary>
            /// The cast throws InvalidCastException when the requested type does not fit the held
            /// object.
            /// </summary>
            public TService GetInstance<TService>() => (TService)service;

            public TService GetInstance<TService>(string key) => (TService)service;

            public IEnumerable<TService> GetAllInstances<TService>() => new[] { (TService)service };
        }

        private sealed class Identifiable : IIdentifiable
        {
            public Guid Id { get; set; }
        }

        private sealed class Disposable : IDisposable
        {
            public bool Disposed { get; private set; }

            public void Dispose() => Disposed = true;
        }

        private sealed class Factory : IAssociatedObjectFactory
        {
            /// <summary>
            /// Counts the creations, so the test can show that the cache was used.
            /// </summary>
            public int Made { get; private set; }

            public Type ServiceType => typeof(Disposable);

            /// <summary>
            /// Only the Identifiable class qualifies, not its subclasses.
            /// </summary>
            public bool ImplementOnBehalfOf(Type sourceType) => sourceType == typeof(Identifiable);

            public object CreateAssociatedObject(IIdentifiable sourceObject)
            {
                Made++;
                return new Disposable();
            }
        }

        /// <summary>
        /// The dictionary itself stores the settings, so a new display-mode service over it sees
        /// earlier writes.
        /// </summary>
        private sealed class UserSettings : Dictionary<string, string>, IUserSettings
        {
            public void SetProperty(string propertyName, string value) => this[propertyName] = value;

            public string GetProperty(string propertyName) => GetPropertyOrDefault(propertyName, null);

            /// <summary>
            /// A missing key gives back the supplied default.
            /// </summary>
            public string GetPropertyOrDefault(string propertyName, string defaultValue) => TryGetValue(propertyName, out var value) ? value : defaultValue;

            public bool RemoveProperty(string propertyName) => Remove(propertyName);
        }

        private sealed class Dirty : IDirtyService
        {
            /// <summary>
            /// Never raised. The test reads IsDirty directly.
            /// </summary>
            public event EventHandler IsDirtyChanged;

            public bool IsDirty { get; private set; }

            /// <summary>
            /// Any Set marks dirty, whichever entity is passed.
            /// </summary>
            public void Set<T>(T entity) where T : class => IsDirty = true;

            /// <summary>
            /// Any Reset clears the flag, whichever entity is passed.
            /// </summary>
            public void Reset<T>(T entity) where T : class => IsDirty = false;
        }

        private sealed class ProjectAware : IProjectAwareService
        {
            /// <summary>
            /// Registrations are discarded. The repository test calls ProjectClosed itself.
            /// </summary>
            public void Register(IProjectAware projectAware)
            {
            }

            public void Unregister(IProjectAware projectAware)
            {
            }

            public void NotifyProjectOpened()
            {
            }

            public void NotifyProjectClosing()
            {
            }

            public void NotifyProjectClosed()
            {
            }
        }

        private sealed class Logger : ILoggerFacade
        {
            /// <summary>
            /// Discards every message.
            /// </summary>
            public void Log(string message, Category category, Priority priority)
            {
            }
        }
    }
}
