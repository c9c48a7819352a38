/*
 * Observable collection of change-notifying items that can be reordered by moving one item to
 * another's position, or sorted in place by a key. Sorting computes the target order with LINQ and
 * applies it through Move calls, so bound views receive move notifications instead of a reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using TelriRa.AutomationPortal.Api.Interfaces;

namespace TelriRa.AutomationPortal.Api.Controls
{
    public class ReordableObservableCollection<T> : ObservableCollection<T>, IReordable where T : INotifyPropertyChanged
    {
        void IReordable.Reorder(object reordableObject, object toObject)
        {
            var fromIndex = IndexOf((T) reordableObject);
            var toIndex = IndexOf((T) toObject);
            Move(fromIndex, toIndex);
        }

        public void Sort<TKey>(Func<T, TKey> keySelector)
        {
            ReorderWithLinq(Items.OrderBy(keySelector));
        }

        public void SortDescending<TKey>(Func<T, TKey> keySelector)
        {
            ReorderWithLinq(Items.OrderByDescending(keySelector));
        }

        public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
        {
            ReorderWithLinq(Items.OrderBy(keySelector, comparer));
        }

        private void ReorderWithLinq(IEnumerable<T> sortedItems)
        {
            var itemsAsList = sortedItems.ToList();
            // Items are placed front to back: from [A, B, C] sorted to [B, A, C], B moves from 1
            // to 0, after which A and C are already in place.
            foreach (var item in itemsAsList) Move(IndexOf(item), itemsAsList.IndexOf(item));
        }
    }
}
