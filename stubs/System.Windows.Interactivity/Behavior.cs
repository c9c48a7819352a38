// Stand-in for System.Windows.Interactivity (Blend SDK): behaviours that attach to one element and hook it while attached.
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : Animatable, IAttachedObject
    {
        private readonly Type m_AssociatedType;
        private DependencyObject m_AssociatedObject;

        internal Behavior(Type associatedType)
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

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
