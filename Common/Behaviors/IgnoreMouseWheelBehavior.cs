/*
 * Stops wheel turns from acting on whatever is under the pointer inside the attached element,
 * while still passing them to the element and its ancestors.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace TelriRa.Common.Behaviors
{
    public class IgnoreMouseWheelBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += OnPreviewMouseWheel;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseWheel -= OnPreviewMouseWheel;
            base.OnDetaching();
        }

        void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the preview handled suppresses the original wheel event; the copy raised
            // below as MouseWheel bubbles up from the attached element instead of the inner
            // element.
            e.Handled = true;

            var eventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
            };

            AssociatedObject.RaiseEvent(eventArgs);
        }
    }
}
