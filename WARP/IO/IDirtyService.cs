/*
 * Tracks an unsaved-changes flag that is set and reset per entity, with an IsDirtyChanged event.
 */
using System;

namespace TelriRa.AutomationPortal.IO
{
    public interface IDirtyService
    {
        event EventHandler IsDirtyChanged;

        bool IsDirty { get; }

        void Set<T>(T entity) where T : class;
        void Reset<T>(T entity) where T : class;
    }
}
