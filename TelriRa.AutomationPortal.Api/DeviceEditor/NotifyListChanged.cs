/*
 * Mirrors a source list in an observable collection and raises one Changed event whenever an
 * item's property changes or an item is added to or removed from the mirror. The constructor
 * copies the source items in and subscribes to each item's PropertyChanged. Later additions and
 * removals made through Items are written back to the source list, with removals matched by the
 * supplied equality function rather than by reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace TelriRa.AutomationPortal.Api.DeviceEditor
{
    public class NotifyListChanged<T> where T : INotifyPropertyChanged
    {
        readonly ObservableCollection<T> items;
        readonly IList<T> source;
        readonly Func<T, T, bool> equals;

        public NotifyListChanged(IList<T> source, Func<T, T, bool> equals)
        {
            this.source = source;
            this.items = new ObservableCollection<T>();

            foreach (var item in source)
            {
                item.PropertyChanged += Item_PropertyChanged;
                items.Add(item);
            }

            this.equals = equals;
            
            // Subscribed only after the initial copy, so the constructor's own adds are not
            // written back into source as duplicates.
            items.CollectionChanged += Item_PropertyChanged;
        }

        void Item_PropertyChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are propagated; Replace, Move and Reset return without touching
            // source or raising Changed.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                    break;
                default:
                    return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems.OfType<T>())
                {
                    item.PropertyChanged += Item_PropertyChanged;
                    source.Add(item);
                }

                OnChanged();

                return;
            }

            foreach (var item in e.OldItems.OfType<T>())
            {
                // Removes the first source element the equality function matches; if none matches,
                // First throws InvalidOperationException.
                this.source.Remove(this.source.First(x => equals(x, item)));
                
                item.PropertyChanged -= Item_PropertyChanged;
            }

            OnChanged();
        }

        public event EventHandler Changed;

        protected ObservableCollection<T> Items
        {
            get { return items; }
        }

        protected virtual void OnChanged()
        {
            var handler = Changed;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnChanged();
        }
    }
}
