/*
 * Moves keyboard focus to a chosen text box whenever the attached content control's visibility
 * changes. The change handler starts an asynchronous loop that waits until the control reports it
 * is visible and then focuses FocusElement; the loop also ends as soon as FocusElement is null.
 */
namespace TelriRa.Common.Behaviors
{
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interactivity;

    /// <summary>
    ///     Sets focus on an element when the element is visible.
    /// </summary>
    public class FocusOnVisibleBehavior : Behavior<ContentControl>
    {
        public static readonly DependencyProperty FocusElementProperty = DependencyProperty.Register(
            "FocusElement",
            typeof(TextBoxBase),
            typeof(FocusOnVisibleBehavior),
            new PropertyMetadata());

        public TextBoxBase FocusElement
        {
            get
            {
                return (TextBoxBase)this.GetValue(FocusElementProperty);
            }
            set
            {
                this.SetValue(FocusElementProperty, value);
            }
        }

        #region Methods

        private async void SetFocus()
        {
            // This is needed so UI can update IsVisible state. The changed event is triggered before update.
            while (!this.AssociatedObject.IsVisible && this.FocusElement != null)
            {
                // Each pass yields to the UI thread for about a millisecond so the visibility
                // update can finish; a change to hidden keeps this loop polling until the control
                // is shown again.
                await Task.Delay(1);
            }

            Keyboard.Focus(this.FocusElement);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.IsVisibleChanged += this.VisibilityChangedHandler;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.IsVisibleChanged -= this.VisibilityChangedHandler;
            base.OnDetaching();
        }

        /// <summary>
        /// Runs on every change, to visible and to hidden alike; SetFocus is not awaited, so this
        /// returns at once.
        /// </summary>
        private void VisibilityChangedHandler(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.SetFocus();
        }
        #endregion
    }
}
