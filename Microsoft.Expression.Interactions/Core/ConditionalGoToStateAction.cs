using System.Linq;
using System.Windows;

namespace Microsoft.Expression.Interactivity.Core
{
    /// <summary>
    /// This action changes the visual state to the specified state if the interaction is inside the specified state group.
    /// </summary>
    public class ConditionalGoToStateAction : GoToStateAction
    {
        /// <summary>
        /// The <see cref="DependencyProperty"/> for the VisualStateGroupName.
        /// </summary>
        public static readonly DependencyProperty VisualStateGroupNameProperty = DependencyProperty.Register("VisualStateGroupName", typeof(string), typeof(ConditionalGoToStateAction), new PropertyMetadata(string.Empty));
        /// <summary>
        /// The <see cref="DependencyProperty"/> for the VisualStateName.
        /// </summary>
        public static readonly DependencyProperty VisualStateNameProperty = DependencyProperty.Register("VisualStateName", typeof(string), typeof(ConditionalGoToStateAction), new PropertyMetadata(string.Empty));
        /// <summary>
        /// The name of the VisualStateGroup to conditionally transition into.
        /// </summary>
        public string VisualStateGroupName
        {
            get { return GetValue(VisualStateGroupNameProperty) as string; }
            set { SetValue(VisualStateGroupNameProperty, value); }
        }

        /// <summary>
        /// The name of the VisualState to transition into.
        /// </summary>
        public string VisualStateName
        {
            get { return GetValue(VisualStateNameProperty) as string; }
            set { SetValue(VisualStateNameProperty, value); }
        }

        /// <summary>
        /// Changes the current visual state to the specified value when the interaction is within the specified state group.
        /// </summary>
        /// <param name="parameter">Determines whether or not to transition.</param>
        protected override void Invoke(object parameter)
        {
            FrameworkElement element = AssociatedObject as FrameworkElement;
            if (element == null)
            {
                return;
            }
            var visualGroups = VisualStateManager.GetVisualStateGroups(element);
            if (visualGroups == null)
            {
                return;
            }
            // Cast throws if the collection holds anything that is not a VisualStateGroup.
            var groups = visualGroups.Cast<VisualStateGroup>();
            if (!groups.Any())
            {
                return;
            }
            // SingleOrDefault throws InvalidOperationException if two groups share this name,
            // rather than choosing one. With the default empty name, only a group whose Name is
            // also empty can match.
            var group = groups.SingleOrDefault(g => g.Name == VisualStateGroupName);
            if (group == null)
            {
                return;
            }
            // A group has no current state until something sets one in it, so the action stays
            // inert until then.
            if (group.CurrentState == null)
            {
                return;
            }
            // The comparison is ordinal and case-sensitive. Only an exact match with
            // VisualStateName lets the transition run.
            if (group.CurrentState.Name != VisualStateName)
            {
                return;
            }
            // This is reached only after every check above passes. Any failed check returns
            // silently without transitioning.
            base.Invoke(parameter);
        }
    }
}
