/*
 * Keeps the attached ScrollViewer from scrolling on the mouse wheel. The tunneling preview event
 * is marked handled, and the same wheel delta is raised as a new MouseWheel event on the viewer's
 * visual parent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace TelriRa.AutomationPortal.Workspace.Private.Behaviors
{
	internal class IgnoreWheelBehavior : Behavior<ScrollViewer>
	{
		protected override void OnAttached()
		{
			base.OnAttached();

			this.AssociatedObject.PreviewMouseWheel += IgnoreMouseWheel;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			this.AssociatedObject.PreviewMouseWheel -= IgnoreMouseWheel;
		}

		private void IgnoreMouseWheel(object sender, MouseWheelEventArgs e)
		{
			e.Handled = true;

			// Routing starts at the parent, so an outer scroller can act on the wheel while the
			// viewer itself does not see the event again.
			var forward = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
			{
				RoutedEvent = UIElement.MouseWheelEvent
			};

			((UIElement)VisualTreeHelper.GetParent(AssociatedObject)).RaiseEvent(forward);
		}
	}
}
