/*
 * Lets the user move a window by pressing the left mouse button on the attached element; each
 * press calls DragMove on the window that hosts it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace TelriRa.Common.Behaviors
{
    public class DragBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += OnMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonDown -= OnMouseLeftButtonDown;
        }

        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var window = Window.GetWindow(AssociatedObject);
            // An element not yet placed in a window yields null here, and the press is then
            // ignored.
            if (window == null)
                return;

            window.DragMove();
        }
    }
}
