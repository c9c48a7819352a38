using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace TelriRa.Common.Behaviors
{
    /// <summary>
    /// Behavior that can synchronize the SelectedItems property of a MultiSelector clas and e.g. a
    /// viewmodel property. The property is bidirectionally synchronized.
    /// </summary>
    public class SynchronizeSelectedItems : Behavior<MultiSelector>
    {
        /// <summary>
        /// Used for wheater or not we are currently updating the selected items
        /// </summary>
        private bool m_UpdatingSelectedItems = false;
        /// <summary>
        /// Weak event handler for collectionchanged
        /// </summary>
        private WeakEventHandler<SynchronizeSelectedItems, object, NotifyCollectionChangedEventArgs> m_CollectionChanged;

        /// <summary>
        /// SelectedItems property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(SynchronizeSelectedItems), new PropertyMetadata(SelectedItemsChanged));

        /// <summary>
        /// Handles channging of selected items
        /// </summary>
        /// <param name="d">The dependency object</param>
        /// <param name="e">The event args</param>
        private static void SelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This callback is static and shared by all instances, so the behavior is taken from
            // d.
            SynchronizeSelectedItems sender = d as SynchronizeSelectedItems;
            if (sender == null)
                return;

            // Remove the previous event handler
            if (sender.m_CollectionChanged != null)
            {
                // Dispose runs the unsubscribe action, so the previous collection stops notifying
                // this behavior.
                sender.m_CollectionChanged.Dispose();
                sender.m_CollectionChanged = null;
            }

            // The new value is null
            if (e.NewValue == null)
                return;

            INotifyCollectionChanged notifyCollection = e.NewValue as INotifyCollectionChanged;
            if (notifyCollection != null)
            {
                // Add the event handler
                sender.m_CollectionChanged = new WeakEventHandler<SynchronizeSelectedItems, object, NotifyCollectionChangedEventArgs>(
                  sender, new Action<SynchronizeSelectedItems, object, NotifyCollectionChangedEventArgs>((s, a, b) => s.SelectedItems_CollectionChanged(a, b)), 
                  h => notifyCollection.CollectionChanged -= h.Handle
                  );
                notifyCollection.CollectionChanged += sender.m_CollectionChanged.Handle;
            }

            // Update the selected items
            sender.UpdateSelectedItems();
        }

        /// <summary>
        /// Attach this behavior
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // Attaching pushes the bound list into the control, so the list wins over any existing
            // selection.
            this.AssociatedObject.SelectionChanged += this.AssociatedObject_SelectionChanged;

            // Update the selected items
            this.UpdateSelectedItems();
        }

        /// <summary>
        /// Detach this behavior
        /// </summary>
        protected override void OnDetaching()
        {
            this.AssociatedObject.SelectionChanged -= this.AssociatedObject_SelectionChanged;
            base.OnDetaching();
        }

        /// <summary>
        /// Gets or sets the selected items
        /// </summary>
        public IList SelectedItems
        {
            // The value is null when nothing is bound. A full resync treats null as empty and
            // clears the control's selection.
            get { return (IList) GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }
        /// <summary>
        /// Handles changing of selected items
        /// </summary>
        /// <param name="sender">The object that send the event</param>
        /// <param name="e">The event args</param>
        void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateSelectedItems(e);
        }
        /// <summary>
        /// Handles changing of selected items
        /// </summary>
        /// <param name="e">The selected items changed event args</param>
        private void UpdateSelectedItems(SelectionChangedEventArgs e)
        {
            // The guard blocks echoes. Editing SelectedItems here raises CollectionChanged, and
            // without the guard that would trigger a full resync.
            this.DoWhileNotUpdating(() =>
            {
                // There is no collection to synchronize with
                if (this.SelectedItems == null)
                    return;

                // Make sure we only have selected values from the same type
                if (e.AddedItems.Count > 0)
                {
                    // Every bound item whose runtime type differs from the first added item is
                    // removed. A list holding strings loses them all once an int is selected.
                    Type firstType = e.AddedItems[0].GetType();

                    // After RemoveAt, counter is stepped back so the item that moved into the
                    // freed slot is also checked.
                    for (int counter = 0; counter < this.SelectedItems.Count; counter++)
                    {
                        if (this.SelectedItems[counter].GetType() != firstType)
                            this.SelectedItems.RemoveAt(counter--);
                    }
                }

                // Make sure we have added the items
                foreach (var item in e.AddedItems)
                    this.SelectedItems.Add(item);

                // Remove the items which are not selected
                foreach (var item in e.RemovedItems)
                    this.SelectedItems.Remove(item);
            });
        }
        /// <summary>
        /// Handles changed tems of the collection
        /// </summary>
        /// <param name="sender">The object that send the event</param>
        /// <param name="e">The event arguments</param>
        void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the bound list, whatever its kind, triggers a full clear and reselect
            // of the control.
            this.UpdateSelectedItems();
        }

        /// <summary>
        /// Handles updating of the selected items
        /// </summary>
        private void UpdateSelectedItems()
        {
            // Clearing the control's selection raises SelectionChanged. The guard makes those
            // events no-ops, so the bound list is not edited while it is being enumerated.
            this.DoWhileNotUpdating(() =>
            {
                // Not attached yet
                if (this.AssociatedObject == null)
                    return;

                // Clear all items
                this.AssociatedObject.SelectedItems.Clear();

                // Reselect all items
                foreach (var item in this.SelectedItems ?? new object[] { })
                    this.AssociatedObject.SelectedItems.Add(item);
            });
        }

        /// <summary>
        /// Perferms an action while not updating
        /// </summary>
        /// <param name="action">The action to perform</param>
        private void DoWhileNotUpdating(Action action)
        {
            // Stop updating the items
            if (this.m_UpdatingSelectedItems)
                return;

            // Prevent this method from being called again
            this.m_UpdatingSelectedItems = true;
            // The finally block resets the flag even if the action throws. Otherwise every later
            // synchronization would be skipped.
            try
            {
                action();
            }
            finally
            {
                // Allow this method to  be called again
                this.m_UpdatingSelectedItems = false;
            }
        }

        /// <summary>
        /// Weak event handler
        /// </summary>
        private class WeakEventHandler<TInstance, TSender, TEventArgs> where TInstance : class
        {
            /// <summary>
            /// Weak reference on the event handler
            /// </summary>
            private readonly WeakReference m_WeakReference;
            /// <summary>
            /// The instance method that the event handler calls
            /// </summary>
            private readonly Action<TInstance, TSender, TEventArgs> m_InstanceMethod;
            /// <summary>
            /// The action to perform when completing
            /// </summary>
            private Action<WeakEventHandler<TInstance, TSender, TEventArgs>> m_Completed;

            /// <summary>
            /// Constructor
            /// </summary>
            public WeakEventHandler(TInstance instance, Action<TInstance, TSender, TEventArgs> instanceMethod, Action<WeakEventHandler<TInstance, TSender, TEventArgs>> completed)
            {
                // Only a weak reference is kept, so a subscription does not keep the behavior
                // alive.
                this.m_WeakReference = new WeakReference(instance);
                this.m_InstanceMethod = instanceMethod;
                this.m_Completed = completed;
            }
            /// <summary>
            /// Dispose of the event handler
            /// </summary>
            public void Dispose()
            {
                if (this.m_Completed != null)
                    this.m_Completed(this);
                // Clearing the action means the unsubscribe runs at most once, even if Dispose is
                // called again.
                this.m_Completed = null;
            }

            /// <summary>
            /// The first event handler that needs to be called
            /// </summary>
            public void Handle(TSender sender, TEventArgs eventArgs)
            {
                // Get the get the instance
                TInstance target = this.m_WeakReference.Target as TInstance;
                // Once the behavior has been collected, the next event unsubscribes this handler.
                if (target != null)
                {
                    // Check if the instance method is defined
                    if (this.m_InstanceMethod != null)
                        this.m_InstanceMethod(target, sender, eventArgs);
                }
                else
                    this.Dispose();
            }
        }
    }
}
