/*
 * A trigger action that plays a storyboard on the element it is attached to and, when the
 * storyboard completes, executes the bound command with CommandParameter. Invoke acts only when
 * the trigger passes DependencyPropertyChangedEventArgs whose new value is true. It subscribes to
 * Completed just before Begin, and the handler removes itself, so one run leads to one command
 * call. CommandTarget is exposed for ICommandSource but is not read when the command executes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;

namespace TelriRa.Common.Triggers
{
    public class ExecuteStoryboard : TriggerAction<FrameworkElement>, ICommandSource
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ExecuteStoryboard), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ExecuteStoryboard), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(ExecuteStoryboard), new PropertyMetadata(null));
        public static readonly DependencyProperty StoryboardProperty = DependencyProperty.Register("Storyboard", typeof(Storyboard), typeof(ExecuteStoryboard), new PropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        public Storyboard Storyboard
        {
            get { return (Storyboard)GetValue(StoryboardProperty); }
            set { SetValue(StoryboardProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            // The cast throws if the parameter is not DependencyPropertyChangedEventArgs, and the
            // unboxing throws if NewValue is not a bool.
            var e = (DependencyPropertyChangedEventArgs)parameter;
            if (!(bool)e.NewValue)
            {
                return;
            }

            if (this.AssociatedObject == null)
            {
                return;
            }

            // If Invoke runs twice before completion, the handler is added twice; both copies run
            // on Completed, so the command executes twice.
            this.Storyboard.Completed += this.OnStoryboardCompleted;
            this.Storyboard.Begin(this.AssociatedObject);
        }

        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            // Removing the handler first keeps later completions of the same storyboard from
            // running the command again.
            this.Storyboard.Completed -= this.OnStoryboardCompleted;
            if (this.Command != null)
            {
                // CanExecute is not checked before Execute.
                this.Command.Execute(this.CommandParameter);
            }
        }
    }
}
