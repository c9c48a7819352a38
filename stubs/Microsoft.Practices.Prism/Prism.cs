// Stand-in for Prism 4 (Microsoft.Practices.Prism): IActiveAware and the AddRange collection extension.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Practices.Prism
{
    /// <summary>
    /// An object that can be active or inactive, and tells when that changes.
    /// </summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }

    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items to the collection, in order.
        /// </summary>
        public static Collection<T> AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }

            return collection;
        }
    }
}
