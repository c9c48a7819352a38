// Stand-in for Actipro WPF Shared (ActiproSoftware.Shared.Wpf): BooleanPropertyChangedRoutedEventArgs and the collection extensions.
using System;
using System.Collections.Generic;
using System.Windows;

namespace ActiproSoftware.Windows
{
    public class BooleanPropertyChangedRoutedEventArgs : RoutedEventArgs
    {
        public BooleanPropertyChangedRoutedEventArgs(RoutedEvent routedEvent, bool newValue)
            : base(routedEvent)
        {
            NewValue = newValue;
        }

        public bool NewValue { get; }
    }
}

namespace ActiproSoftware.Windows.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items to the collection, in order.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Removes the items that match; returns how many were removed.
        /// </summary>
        public static int RemoveAll<T>(this IList<T> list, Predicate<T> match)
        {
            int removed = 0;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (match(list[i]))
                {
                    list.RemoveAt(i);
                    removed++;
                }
            }

            return removed;
        }
    }
}
