// The project's own Blend state action (Microsoft.Expression.Interactivity.Core): goes to a visual state of its target.
using System.Windows;
using System.Windows.Interactivity;

namespace Microsoft.Expression.Interactivity.Core
{
    /// <summary>
    /// Changes the visual state of the target to <see cref="StateName"/> when invoked, with transitions.
    /// </summary>
    public class GoToStateAction : TargetedTriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty StateNameProperty =
            DependencyProperty.Register("StateName", typeof(string), typeof(GoToStateAction));

        public string StateName
        {
            get { return (string)GetValue(StateNameProperty); }
            set { SetValue(StateNameProperty, value); }
        }

        /// <summary>
        /// The state name is not validated. A null, empty or unknown StateName silently leaves the
        /// state unchanged, because GoToState's false result is ignored.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            if (Target != null)
            {
                VisualStateUtilities.GoToState(Target, StateName, true);
            }
        }
    }
}
