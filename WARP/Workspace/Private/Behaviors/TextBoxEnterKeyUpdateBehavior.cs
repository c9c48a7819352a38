/*
 * Makes pressing Enter in a text box move keyboard focus elsewhere. This commits the typed text,
 * because a TextBox.Text binding updates its source on lost focus by default. The direction can be
 * set from XAML and defaults to Previous.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace TelriRa.AutomationPortal.Workspace.Private.Behaviors
{
    internal class TextBoxEnterKeyUpdateBehavior : Behavior<TextBox>
    {
        private FocusNavigationDirection focusNavigationDirection = FocusNavigationDirection.Previous;

        public FocusNavigationDirection FocusNavigationDirection
        {
            set { focusNavigationDirection = value; }
        }

        protected override void OnAttached()
        {
            // The loop body runs at most once, and only when a text box is attached, so a null
            // AssociatedObject subscribes nothing. OnDetaching uses the same pattern.
            for (TextBox TextBox = base.AssociatedObject; TextBox != null; TextBox = null)
            {
                base.OnAttached();
                base.AssociatedObject.KeyDown += new KeyEventHandler(AssociatedObject_KeyDown);
            }
        }

        protected override void OnDetaching()
        {
            for (TextBox TextBox = base.AssociatedObject; TextBox != null; TextBox = null)
            {
                base.OnDetaching();
                base.AssociatedObject.KeyDown -= new KeyEventHandler(AssociatedObject_KeyDown);
            }
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox textBox = (TextBox)sender;
                textBox.MoveFocus(new TraversalRequest(focusNavigationDirection));
            }
        }
    }
}
