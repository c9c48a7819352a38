/*
 * Attaches to a Connector and stores in Position where the connector's top-left corner lies inside
 * its nearest ContentControl ancestor. The position is computed once, when the connector is
 * loaded, and later layout moves do not update it.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Controls;
using TelriRa.AutomationPortal.Api.Extensions;
using TelriRa.AutomationPortal.Workspace.Private.Controls;
using TelriRa.Common.Assertion;

namespace TelriRa.AutomationPortal.Workspace.Private.Behaviors
{
    public sealed class PositionRelativeToDeviceBehavior : Behavior<Connector>
    {
        private static readonly Point Origin = new Point(0, 0);

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof (Point), typeof (PositionRelativeToDeviceBehavior));

        public Point Position
        {
            get { return (Point) GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // The connector must be in a loaded tree before it can be measured against its
            // ancestor, so an unloaded one waits for Loaded.
            if (AssociatedObject.IsLoaded)
            {
                UpdateRelativePosition();
            }
            else
            {
                AssociatedObject.Loaded += OnLoaded;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means the position is computed only once, even if the control
            // loads again.
            AssociatedObject.Loaded -= OnLoaded;
            UpdateRelativePosition();
        }

        private void UpdateRelativePosition()
        {
            // Find our parent device.
            var deviceControl = AssociatedObject.TryFindParent<ContentControl>();
            // Throws ArgumentNullException when no ContentControl ancestor exists.
            Assert.IsNotNull(deviceControl);

            // Set the relative position
            Position = AssociatedObject.TranslatePoint(Origin, deviceControl);
        }
    }
}
