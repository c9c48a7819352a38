// The project's own Blend state helpers (Microsoft.Expression.Interactivity.Core): visual states of an element through WPF's VisualStateManager.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Expression.Interactivity.Core
{
    public static class VisualStateUtilities
    {
        /// <summary>
        /// Goes to the state: a control's state groups are on its template root (a user control's on its content),
        /// any other element's on itself.
        /// </summary>
        public static bool GoToState(FrameworkElement element, string stateName, bool useTransitions)
        {
            if (element == null || string.IsNullOrEmpty(stateName))
            {
                return false;
            }
            if (element is Control control)
            {
                // The template must be applied first, or the template root and its state groups do
                // not exist yet.
                control.ApplyTemplate();
                // This looks in the template root's groups. If the state is not there, it falls
                // through to the element's own groups.
                if (VisualStateManager.GoToState(control, stateName, useTransitions))
                {
                    return true;
                }
            }
            return VisualStateManager.GoToElementState(element, stateName, useTransitions);
        }

        /// <summary>
        /// The state groups that <see cref="GoToState"/> looks in: the template root's (or content's) of a control, else the element's own.
        /// </summary>
        public static IList GetVisualStateGroups(FrameworkElement element)
        {
            IList groups = null;
            if (element is Control control)
            {
                control.ApplyTemplate();
                // For a UserControl the root is its Content. For other controls it is the first
                // visual child, which the applied template provides.
                var root = control is UserControl user
                    ? user.Content as FrameworkElement
                    : VisualTreeHelper.GetChildrenCount(control) > 0 ? VisualTreeHelper.GetChild(control, 0) as FrameworkElement : null;
                if (root != null)
                {
                    groups = VisualStateManager.GetVisualStateGroups(root);
                }
            }
            // This falls back to the element's own groups when the root has none, matching
            // GoToState's fallback.
            if (groups == null || groups.Count == 0)
            {
                groups = VisualStateManager.GetVisualStateGroups(element);
            }
            // The result is never null, so callers can enumerate it directly.
            return groups ?? new VisualStateGroup[0];
        }
    }
}
