/*
 * Takes over mouse-wheel scrolling on a ScrollViewer: the preview handler shifts the vertical
 * offset by the wheel delta and marks the event handled, so the default wheel scrolling does not
 * also run.
 */
namespace TelriRa.Common.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interactivity;

    /// <summary>
    ///     Enable scroll functionality
    /// </summary>
    public class EnableScrollingBehavior : Behavior<ScrollViewer>
    {
        #region Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewMouseWheel += MouseWheelHandler;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.PreviewMouseWheel -= MouseWheelHandler;
            base.OnDetaching();
        }

        private static void MouseWheelHandler(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            // Subtracting Delta makes a wheel turn away from the user (positive Delta) scroll up:
            // offset 300 with Delta 120 becomes 180.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        #endregion
    }
}
