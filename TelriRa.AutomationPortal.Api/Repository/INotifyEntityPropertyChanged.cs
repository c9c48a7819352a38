/*
 * Raises EntityPropertyChanged, using EntityPropertyChangedEventHandler<T> as the event argument
 * type.
 */
using System;
using TelriRa.AutomationPortal.Data.Private;

namespace TelriRa.AutomationPortal.Api.Repository
{
    public interface INotifyEntityPropertyChanged<T>
    {
        event EventHandler<EntityPropertyChangedEventHandler<T>> EntityPropertyChanged;
    }
}
