namespace TelriRa.AutomationPortal.BusyLockService
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using TelriRa.AutomationPortal.Api.BusyLockService;

    /// <summary>
    /// A class that implements the busy lock service. It is exported as a service using <see cref="ExportAttribute"/> and is
    /// exported for the contract <see cref="IBusyLockService"/>.
    /// </summary>
    [Export(typeof(IBusyLockService))]
    public partial class BusyLockService : IBusyLockService, INotifyPropertyChanged
    {
        /// <summary>
        /// A default lock to ensure most service actions are thread safe.
        /// </summary>
        private static readonly object DefaultLock = new object();

        /// <summary>
        /// The area that a lock without areas books: it covers every area.
        /// </summary>
        private const string DefaultArea = BusyLockArea.All;

        /// <summary>
        /// A class collection of currently booked areas together with the class type booking them.
        /// </summary>
        private readonly ConcurrentDictionary<string, Type> classAreas;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A queue of delayed property changed events.
        /// </summary>
        private readonly ConcurrentQueue<BusyLockPropertyChangedEventArgs> propertyChangedEvents;

        /// <summary>
        /// Initializes a new instance of the <see cref="BusyLockService"/> class.
        /// </summary>
        public BusyLockService()
        {
            // Keys are area names and values are the types that booked them, so an area has at
            // most one owner.
            this.classAreas = new ConcurrentDictionary<string, Type>();
            this.propertyChangedEvents = new ConcurrentQueue<BusyLockPropertyChangedEventArgs>();
        }

        /// <inheritdoc />
        public bool IsBusy()
        {
            return this.IsBusyLocked();
        }

        /// <inheritdoc />
        public bool IsBusy(string area)
        {
            // CheckAreas rejects null, empty or whitespace area names with ArgumentException.
            var areas = this.CheckAreas(new[] { area });
            return this.IsBusyLocked(areas);
        }

        /// <inheritdoc />
        public bool IsBusy(IEnumerable<string> areas)
        {
            var areasArray = this.CheckAreas(areas);
            return this.IsBusyLocked(areasArray);
        }

        /// <inheritdoc />
        public BusyLockToken Get(Type type)
        {
            return this.Get(type, DefaultArea);
        }

        /// <inheritdoc />
        public BusyLockToken Get(Type type, string area)
        {
            return this.Get(type, new[] { area });
        }

        /// <inheritdoc />
        public BusyLockToken Get(Type type, IEnumerable<string> areas)
        {
            // With "Building" booked, Get for "Building" or All throws, even from the owning type,
            // while another area succeeds. With All booked, every Get throws.
            var areasArray = this.CheckTypeAreas(type, areas);

            // DefaultLock is static, so all instances share it. Test and add happen under it, and
            // the queued events are raised only after it is left, so handlers do not run while it
            // is held.
            lock (BusyLockService.DefaultLock)
            {
                // An area that is already busy can not be acquired again.
                if (this.IsBusyLocked(areasArray))
                {
                    // CheckType always throws, so this ends the call with BusyLockException.
                    this.CheckType(type, areasArray, "Trying to acquire busy lock for an area that is already busy.", "Get");
                }

                // The default area can not be acquired while other areas are booked.
                if (areasArray.Any(x => x == DefaultArea) && this.classAreas.Any())
                {
                    this.CheckType(type, areasArray, "Trying to acquire busy lock for the default area together with other areas.", "Get");
                }

                // Start using the class area.
                this.StartUsingClassOnAreas(type, areasArray);
            }

            // Raise any changed events.
            this.RaisePropertyChangedEvents();

            return new BusyLockToken(this, type, areasArray);
        }

        /// <inheritdoc />
        public void ReleaseAll()
        {
            lock (BusyLockService.DefaultLock)
            {
                // Release all acquired areas.
                foreach (var classArea in this.classAreas)
                {
                    // Always true for a booked key, so every booked area queues a change to not
                    // busy.
                    var isBusyBefore = this.IsBusy(classArea.Key);

                    // Create a property changed event.
                    this.HandlePropertyChangedEvent(isBusyBefore, false, classArea.Key);
                }

                this.classAreas.Clear();
            }

            // Raise any changed events.
            this.RaisePropertyChangedEvents();
        }

        /// <inheritdoc />
        public void Release(Type type)
        {
            string[] areas;

            // A null type throws ArgumentException here.
            if (type == null)
            {
                this.CheckType(type, new[] { DefaultArea });
            }

            lock (BusyLockService.DefaultLock)
            {
                // Release all areas booked by this class.
                var classAreas = this.classAreas.Where(x => x.Value == type).Select(x => x.Key).ToArray();
                // A type that holds nothing releases silently, with no event.
                if (!classAreas.Any())
                {
                    return;
                }

                areas = classAreas;

                var removeAll = true;
                for (int i = 0; i < areas.Length; i++)
                {
                    var area = areas[i];

                    try
                    {
                        // removeAll stays false once any removal fails. The CheckType below then
                        // throws, leaving the later areas booked.
                        removeAll &= this.classAreas.TryRemove(area, out _);
                    }
                    catch
                    {
                        removeAll = false;
                    }

                    if (!removeAll)
                    {
                        this.CheckType(type, classAreas, $"The busy lock area: {area} does not exist as booked.", "Release");
                    }

                    // Create a property changed event.
                    this.HandlePropertyChangedEvent(true, false, area);
                }
            }

            // Raise any changed events.
            this.RaisePropertyChangedEvents();
        }

        /// <inheritdoc />
        public void Release(Type type, IEnumerable<string> areas)
        {
            var areasArray = this.CheckTypeAreas(type, areas);

            lock (BusyLockService.DefaultLock)
            {
                // Only areas booked by this type are removed. An unbooked area is skipped, and an
                // area owned by another type throws.
                this.StopUsingClassOnAreas(type, areasArray);
            }

            // Raise any changed events.
            this.RaisePropertyChangedEvents();
        }

        /// <summary>
        /// Check if there are any busy areas.
        /// </summary>
        /// <param name="areas">The busy lock areas to check.</param>
        /// <returns><see langword="true"/> if any of the areas is busy.</returns>
        private bool IsBusyLocked(string[] areas)
        {
            // Asking about the all-covering area returns busy when anything at all is booked.
            if (areas.Any(x => x == DefaultArea))
            {
                return this.IsBusyLocked();
            }

            lock (BusyLockService.DefaultLock)
            {
                // Otherwise an area is busy when it or the all-covering area is booked. For
                // example, "Building" is busy while All is held.
                return areas.Union(new[] { DefaultArea }).Any(this.classAreas.ContainsKey);
            }
        }

        /// <summary>
        /// Check if any class area is booked.
        /// </summary>
        /// <returns><see langword="true"/> if any of the areas is booked.</returns>
        private bool IsBusyLocked()
        {
            lock (BusyLockService.DefaultLock)
            {
                return this.classAreas.Any();
            }
        }

        /// <summary>
        /// Start using the given area(s).
        /// </summary>
        /// <param name="type">The class type taking the busy lock.</param>
        /// <param name="areas">The busy lock areas.</param>
        private void StartUsingClassOnAreas(Type type, string[] areas)
        {
            // Safe for multithreading.
            for (int i = 0; i < areas.Length; ++i)
            {
                var area = areas[i];

                // Get the collection state before we acquire the lock.
                var isBusyBefore = this.IsBusy(area);

                // Add it to our booked area collection.
                try
                {
                    // TryAdd returns false instead of throwing for a key already present, as with
                    // a name repeated in one call. That area keeps its first owner and queues no
                    // event.
                    this.classAreas.TryAdd(area, type);
                }
                catch (Exception e)
                {
                    this.CheckType(type, areas, $"The busy lock area: {area} already exists.\r\nException message: {e.Message}", "... ... ...");
                }

                // Get the collection state after we have acquired the lock.
                var isBusyAfter = this.IsBusy(area);

                this.HandlePropertyChangedEvent(isBusyBefore, isBusyAfter, area);
            }
        }

        /// <summary>
        /// Stop using the given area(s).
        /// </summary>
        /// <param name="type">The class type taking the busy lock.</param>
        /// <param name="areas">The busy lock areas.</param>
        private void StopUsingClassOnAreas(Type type, string[] areas)
        {
            if (!areas.Any())
            {
                return;
            }

            if (!this.classAreas.Any())
            {
                return;
            }

            // Safe for multithreading.
            for (int i = 0; i < areas.Length; ++i)
            {
                var area = areas[i];

                if (!this.classAreas.ContainsKey(area))
                {
                    continue;
                }

                // We can't release areas used by different types.
                if (this.classAreas[area] != type)
                {
                    this.CheckType(type, areas, string.Format("The busy lock area: {0} type {1} does not match the given one {2}.", type, area, this.classAreas[area]), "Release");
                }

                var success = true;

                try
                {
                    success = this.classAreas.TryRemove(area, out _);
                }
                catch
                {
                }

                // Queues a change to not busy only when the removal succeeded.
                this.HandlePropertyChangedEvent(true, !success, area);
            }
        }

        /// <summary>
        /// Queue a property changed event when the busy state of an area has changed.
        /// </summary>
        /// <param name="before">The value before.</param>
        /// <param name="now">The value now.</param>
        /// <param name="area">The name of the area to create event for.</param>
        private void HandlePropertyChangedEvent(bool before, bool now, string area)
        {
            // Only real transitions are queued, so listeners see each change once.
            if (before != now)
            {
                this.propertyChangedEvents.Enqueue(new BusyLockPropertyChangedEventArgs(area, now));
            }
        }

        /// <summary>
        /// Raise all suspended busy lock property changed event.
        /// </summary>
        private void RaisePropertyChangedEvents()
        {
            // Events are dequeued even with no handler, so they are dropped rather than kept for a
            // later subscriber.
            while (this.propertyChangedEvents.TryDequeue(out var busyLockEvent))
            {
                var eventHandler = this.PropertyChanged;
                if (eventHandler == null)
                {
                    continue;
                }

                eventHandler(this, busyLockEvent);
            }
        }

        /// <summary>
        /// Check the given areas for validity.
        /// </summary>
        /// <param name="areas">The extra areas to check.</param>
        /// <returns>A string array that will not be null.</returns>
        private string[] CheckAreas(IEnumerable<string> areas)
        {
            // typeof(object) is a non-null type, so only the areas are validated.
            return this.CheckTypeAreas(typeof(object), areas);
        }

        /// <summary>
        /// Check the given type and areas for validity.
        /// </summary>
        /// <param name="type">The type to check.</param>
        /// <param name="areas">The areas to check.</param>
        /// <returns>A string array that will not be null.</returns>
        private string[] CheckTypeAreas(Type type, IEnumerable<string> areas)
        {
            // A null type or null areas throws ArgumentException. Together with the blank-name
            // check below, this guarantees a non-null array of non-blank names.
            if (type == null || areas == null)
            {
                this.CheckType(type, areas ?? Enumerable.Empty<string>());
            }

            // A string[] argument is returned as the same array.
            if (!(areas is string[] result))
            {
                result = areas.ToArray();
            }

            // Check input.
            if (result.Any(string.IsNullOrWhiteSpace))
            {
                this.CheckType(type, result);
            }

            return result;
        }

        /// <summary>
        /// Check the given type of the busy lock object and for the areas that are given.
        /// </summary>
        /// <param name="type">The type that has tried to acquire a busy lock.</param>
        /// <param name="areas">The busy lock areas used.</param>
        /// <param name="message">A message to display to the developer in case of debug.</param>
        /// <param name="memberName">The method or property name of the caller to this method.</param>
        private void CheckType(Type type, IEnumerable<string> areas, string message, [CallerMemberName] string memberName = "")
        {
            // Always throws BusyLockException with the message, caller name, type and areas.
            var areasT = areas as string[] ?? areas?.ToArray();

            throw new BusyLockException(type, areasT, $"{message}{memberName} \r\n Type: {type?.Name} \r\n Parameters: {string.Join(",", areasT)} \r\n");
        }

        /// <summary>
        /// Check the given type of the busy lock object and for the areas that are given.
        /// </summary>
        /// <param name="type">The type that has tried to acquire a busy lock.</param>
        /// <param name="areas">The busy lock areas used.</param>
        /// <param name="memberName">The method or property name of the caller to this method.</param>
        private void CheckType(Type type, IEnumerable<string> areas, [CallerMemberName] string memberName = "")
        {
            // Always throws ArgumentException listing the caller, type and areas.
            throw new ArgumentException($"{memberName} \r\n Type: {type?.Name} \r\n {(areas != null ? $"Parameters: {string.Join(",", areas)}" : null)} \r\n");
        }
    }
}
