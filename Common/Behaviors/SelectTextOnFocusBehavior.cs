/*
 * Selects all text in the attached text box each time it raises GotFocus, so typing replaces the
 * existing content.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace TelriRa.Common.Behaviors
{
    public class SelectTextOnFocusBehavior : Behavior<TextBoxBase>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.GotFocus += OnGotFocus;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.GotFocus -= OnGotFocus;
        }

        void OnGotFocus(object sender, RoutedEventArgs e)
        {
            AssociatedObject.SelectAll();
        }
    }
}
