/*
 * Tracks which objects are currently marked dirty and raises a change event when the overall state
 * flips between clean and dirty. Set marks an object and Reset clears it. Both find the object by
 * reference among weak references, so being tracked does not keep it alive. Collected objects are
 * purged whenever the state is computed. All set access happens under one lock, while logging and
 * the event happen after it is released.
 */
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.CommonSystemServices.Assertion;
using Cinch;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace TelriRa.AutomationPortal.IO.Private;

[Export(typeof(IDirtyService))]
internal class DirtyService : IDirtyService
{
    #region Fields

    private readonly ILoggerFacade _Logger;
    private readonly HashSet<WeakReference> _Dirtables;
    private readonly object _SyncRoot = new();

    private EventHandler _IsDirtyChanged;

    #endregion Fields

    #region Public-Constructors

    [ImportingConstructor]
    public DirtyService(ILoggerFacade logger)
    {
        _Logger = logger;
        _Dirtables = new HashSet<WeakReference>();
    }

    #endregion Public-Constructors

    #region Public-Events

    public event EventHandler IsDirtyChanged
    {
              add
            {
                // The handler is wrapped by MakeWeak with a callback that removes the wrapper from
                // the backing delegate.
                _IsDirtyChanged += value
                    .MakeWeak(eh => _IsDirtyChanged -= eh);
            }
              remove
            {
            }
    }

    #endregion Public-Events

    #region Public-Properties

    public bool IsDirty
    {
        get
        {
            lock (_SyncRoot)
            {
                return ComputeIsDirty;
            }
        }
    }

    #endregion Public-Properties

    #region Public-Methods

    public void Set<T>(T entity) where T : class
    {
        Assert.IsNotNull(entity, nameof(entity));

        bool isDirtyChanged;
        lock (_SyncRoot)
        {
            // An object already marked dirty is ignored: no log entry and no event.
            if (FindWeakReference(entity) is not null)
            {
                return;
            }

            bool isDirty = IsDirty;
            _Dirtables.Add(new WeakReference(entity));
            // Example: on an empty set, isDirty is false and the add makes IsDirty true, so the
            // event fires. Later Sets leave it true and fire nothing.
            isDirtyChanged = isDirty != IsDirty;
        }

        _Logger.Debug("Object '{0}' was set as dirty.".InvariantFormat(entity), nameof(DirtyService), nameof(Set));
        if (isDirtyChanged)
        {
            _Logger.Debug("IsDirty: True.", nameof(DirtyService), nameof(Set));
            // Raised outside the lock so handlers can query IsDirty or call Set and Reset without
            // holding it.
            _IsDirtyChanged.Fire(this, EventArgs.Empty);
        }
    }

    public void Reset<T>(T entity) where T : class
    {
        Assert.IsNotNull(entity, nameof(entity));

        bool isDirtyChanged;
        lock (_SyncRoot)
        {
            var entityWeakReference = FindWeakReference(entity);
            if (entityWeakReference is null)
            {
                return;
            }

            bool isDirty = IsDirty;
            _Dirtables.Remove(entityWeakReference);
            isDirtyChanged = isDirty != IsDirty;
        }

        _Logger.Debug("Object '{0}' was reset from being dirty.".InvariantFormat(entity), nameof(DirtyService), nameof(Reset));
        if (isDirtyChanged)
        {
            _Logger.Debug("IsDirty: False.", nameof(DirtyService), nameof(Reset));
            _IsDirtyChanged.Fire(this, EventArgs.Empty);
        }
    }

    #endregion Public-Methods

    #region Private-Methods

    private WeakReference FindWeakReference(object obj)
    {
        // WeakReference does not compare targets in Equals, so the set is scanned and each live
        // Target is compared by reference with the object.
        return _Dirtables.SingleOrDefault(weakReference => weakReference.Target == obj);
    }

    private bool ComputeIsDirty
    {
        get
        {
            // Dead references are copied to an array first because the set cannot be modified
            // while it is being enumerated.
            var potentiallyDeadWeakReferences = _Dirtables.Where(weakReference => !weakReference.IsAlive).ToArray();
            foreach (var weakReferences in potentiallyDeadWeakReferences)
            {
                _Dirtables.Remove(weakReferences);
            }
            return _Dirtables.Any();
        }
    }

    #endregion Private-Methods
}
