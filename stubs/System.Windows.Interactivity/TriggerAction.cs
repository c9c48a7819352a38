// Stand-in for System.Windows.Interactivity (Blend SDK): trigger actions, run by the trigger that holds them on the element it is attached to.
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : Animatable, IAttachedObject
    {
        private readonly Type m_AssociatedType;
        private DependencyObject m_AssociatedObject;

        internal TriggerAction(Type associatedType)
        {
            m_AssociatedType = associatedType;
        }

        protected DependencyObject AssociatedObject => m_AssociatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == m_AssociatedObject)
            {
                return;
            }
            Interaction.CheckAttach(this, m_AssociatedObject, dependencyObject, m_AssociatedType);
            m_AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            if (m_AssociatedObject == null)
            {
                return;
            }
            OnDetaching();
            m_AssociatedObject = null;
        }

        internal void CallInvoke(object parameter)
        {
            // Invoke runs here with no check. The SDK's TriggerAction also has an IsEnabled
            // property and skips the call when it is false.
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction() : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>An action that works on a target: here the element it is attached to.</summary>
    public abstract class TargetedTriggerAction<T> : TriggerAction<DependencyObject> where T : class
    {
        /// <summary>
        /// The SDK's Target can also come from TargetObject or TargetName.
        /// </summary>
        protected T Target => AssociatedObject as T;
    }
}
