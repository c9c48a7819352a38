// Stand-in for System.Windows.Interactivity (Blend SDK): a trigger that runs its actions when an event of the element is raised,
// and an action that executes a command (the portal's Shell runs its view model's command when it is loaded).
using System.Reflection;
using System.Windows.Input;

namespace System.Windows.Interactivity
{
    public class EventTrigger : TriggerBase
    {
        private Delegate m_Handler;
        private EventInfo m_Event;

        public string EventName { get; set; }

        protected override void OnAttached()
        {
            m_Event = AssociatedObject.GetType().GetEvent(EventName);
            m_Handler = Delegate.CreateDelegate(m_Event.EventHandlerType, this,
                typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            m_Event.AddEventHandler(AssociatedObject, m_Handler);
        }

        protected override void OnDetaching()
        {
            m_Event.RemoveEventHandler(AssociatedObject, m_Handler);
        }

        private void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }
    }

    public class InvokeCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            if (Command != null && Command.CanExecute(null))
            {
                Command.Execute(null);
            }
        }
    }
}
