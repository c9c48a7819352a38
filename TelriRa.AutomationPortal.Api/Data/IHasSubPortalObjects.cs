/*
 * A portal object that holds other portal objects and raises an event when that list changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace TelriRa.AutomationPortal.Api.Data
{
    public interface IHasSubPortalObjects
    {
        List<IPortalObject> SubPortalObjects { get; }

        event EventHandler<NotifyCollectionChangedEventArgs> SubPortalObjectsChanged;
    }
}
