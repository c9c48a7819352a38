// Stand-in for System.Windows.Interactivity (Blend SDK): the base of triggers; a trigger attaches its actions and runs them.
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    [ContentProperty("Actions")]
    public abstract class TriggerBase : Animatable, IAttachedObject
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
            "Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

        protected TriggerBase()
        {
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsPropertyKey.DependencyProperty);

        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObject)
            {
                return;
            }
            Interaction.CheckAttach(this, AssociatedObject, dependencyObject, null);
            AssociatedObject = dependencyObject;
            ((IAttachedObject)Actions).Attach(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject == null)
            {
                return;
            }
            OnDetaching();
            AssociatedObject = null;
            ((IAttachedObject)Actions).Detach();
        }

        protected void InvokeActions(object parameter)
        {
            // The actions run in order with no PreviewInvoke event first. The SDK's TriggerBase
            // raises that event and skips all actions when a handler cancels it.
            foreach (var action in Actions)
            {
                action.CallInvoke(parameter);
            }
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
}
