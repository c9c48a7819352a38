/*
 * Extends ObservableCollection so subscribers also hear about property changes inside its items.
 * OnCollectionChanged keeps a private list of subscribed items, attaching and detaching the
 * PropertyChanged handler as items come and go, and each item change is re-raised through
 * ItemPropertyChanged with the item as sender.
 */
namespace TelriRa.Common.ComponentModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    ///     Collection that produces item change events.
    /// </summary>
    /// <typeparam name="T">Item type.</typeparam>
    public class ItemsChangeObservableCollection<T> : ObservableCollection<T>
        where T : INotifyPropertyChanged
    {
        private event System.EventHandler<PropertyChangedEventArgs> itemPropertyChanged;

        /// <summary>
        /// Raised when a property changed in an item in the collection.
        /// </summary>
        public event System.EventHandler<PropertyChangedEventArgs> ItemPropertyChanged
        {
            add => itemPropertyChanged += value;

            remove => itemPropertyChanged -= value;
        }

        /// <summary>
        ///     The items that inherit <see cref="INotifyPropertyChanged" />.
        /// </summary>
        private readonly List<INotifyPropertyChanged> items = new List<INotifyPropertyChanged>();

        /// <inheritdoc />
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Keeps CollectionChanged handlers from modifying the collection while subscriptions
            // are updated and the event is raised.
            using (this.BlockReentrancy())
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        this.RegisterProperties(e.NewItems.Cast<INotifyPropertyChanged>());
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        this.UnRegisterProperties(e.OldItems.Cast<INotifyPropertyChanged>());
                        break;

                    case NotifyCollectionChangedAction.Replace:
                        this.UnRegisterProperties(e.OldItems.Cast<INotifyPropertyChanged>());
                        this.RegisterProperties(e.NewItems.Cast<INotifyPropertyChanged>());
                        break;

                    // Move only reorders items that are already subscribed, so nothing changes.
                    case NotifyCollectionChangedAction.Move:
                        break;

                    // Reset, for example after Clear, carries no item lists, so every tracked item
                    // is unsubscribed and the current contents are subscribed again; ToArray
                    // copies the list because UnRegisterProperties removes from it while looping.
                    default:
                        this.UnRegisterProperties(this.items.ToArray());
                        this.RegisterProperties(this.Items.Cast<INotifyPropertyChanged>());
                        break;
                }

                base.OnCollectionChanged(e);
            }
        }

        private void RegisterProperties(IEnumerable<INotifyPropertyChanged> e)
        {
            foreach (var item in e)
            {
                // An item added twice is tracked and subscribed twice, so a single change on it is
                // re-raised twice; each removal drops one copy.
                this.items.Add(item);
                item.PropertyChanged += this.HandleItemPropertyChanged;
            }
        }

        private void UnRegisterProperties(IEnumerable<INotifyPropertyChanged> e)
        {
            foreach (var item in e)
            {
                this.items.Remove(item);
                item.PropertyChanged -= this.HandleItemPropertyChanged;
            }
        }

        /// <summary>
        /// Re-raises with the item as sender and a fresh args object carrying the same property
        /// name.
        /// </summary>
        private void HandleItemPropertyChanged(object e, PropertyChangedEventArgs args)
            => this.itemPropertyChanged.Fire(e, new PropertyChangedEventArgs(args.PropertyName));
    }
}
