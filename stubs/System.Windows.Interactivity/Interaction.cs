// Stand-in for System.Windows.Interactivity (Blend SDK): the attached Behaviors/Triggers collections of an element, which attach what is added to them.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace System.Windows.Interactivity
{
    internal interface IAttachedObject
    {
        void Attach(DependencyObject dependencyObject);

        void Detach();
    }

    public static class Interaction
    {
        // Registered under another name so that XAML adds to the collection that GetBehaviors/GetTriggers create.
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null, OnCollectionChanged));

        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null, OnCollectionChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            return GetCollection(obj, BehaviorsProperty, () => new BehaviorCollection());
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            return GetCollection(obj, TriggersProperty, () => new TriggerCollection());
        }

        internal static void CheckAttach(object item, DependencyObject current, DependencyObject target, Type associatedType)
        {
            if (current != null)
            {
                throw new InvalidOperationException(item.GetType().Name + " is already attached to another object.");
            }
            if (target != null && associatedType != null && !associatedType.IsInstanceOfType(target))
            {
                throw new InvalidOperationException(item.GetType().Name + " cannot be attached to " + target.GetType().Name + ".");
            }
        }

        private static T GetCollection<T>(DependencyObject obj, DependencyProperty property, Func<T> create) where T : DependencyObject
        {
            var collection = (T)obj.GetValue(property);
            if (collection == null)
            {
                collection = create();
                obj.SetValue(property, collection);
            }
            return collection;
        }

        private static void OnCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as IAttachedObject)?.Detach();
            (e.NewValue as IAttachedObject)?.Attach(d);
        }
    }

    /// <summary>A collection that attaches its items to the object it is attached to, also those added later.</summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject where T : DependencyObject
    {
        private readonly List<T> m_Snapshot = new List<T>();
        private DependencyObject m_AssociatedObject;

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        void IAttachedObject.Attach(DependencyObject dependencyObject)
        {
            // Attaching again to the element already held throws here. TriggerBase.Attach and
            // TriggerAction.Attach return early for that element, but this method has no such
            // check. The SDK collection ignores that repeated call.
            Interaction.CheckAttach(this, m_AssociatedObject, dependencyObject, null);
            m_AssociatedObject = dependencyObject;
            foreach (var item in this)
            {
                ((IAttachedObject)item).Attach(dependencyObject);
            }
        }

        void IAttachedObject.Detach()
        {
            foreach (var item in this)
            {
                ((IAttachedObject)item).Detach();
            }
            m_AssociatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var removed = e.Action == NotifyCollectionChangedAction.Reset ? new List<T>(m_Snapshot) : new List<T>();
            if (e.OldItems != null)
            {
                foreach (T item in e.OldItems)
                {
                    removed.Add(item);
                }
            }
            foreach (var item in removed)
            {
                m_Snapshot.Remove(item);
                ((IAttachedObject)item).Detach();
            }
            if (e.NewItems != null)
            {
                foreach (T item in e.NewItems)
                {
                    m_Snapshot.Add(item);
                    if (m_AssociatedObject != null)
                    {
                        ((IAttachedObject)item).Attach(m_AssociatedObject);
                    }
                }
            }
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        internal BehaviorCollection()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        internal TriggerCollection()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        internal TriggerActionCollection()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
    }
}
