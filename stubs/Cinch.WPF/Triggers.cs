// Stand-in for Cinch v2 (Cinch.WPF): EventToCommandTrigger, the trigger action that hands an event's arguments to a command.
namespace Cinch
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;

    /// <summary>Executes <see cref="Command"/> with an <see cref="EventToCommandArgs"/> that carries the event's arguments.</summary>
    public class EventToCommandTrigger : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(EventToCommandTrigger));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            var args = new EventToCommandArgs(parameter as EventArgs);
            if (Command != null && Command.CanExecute(args))
            {
                Command.Execute(args);
            }
        }
    }
}
