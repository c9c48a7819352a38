namespace TelriRa.Common.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interactivity;

    using TelriRa.Common.Behaviors.Helpers;

    /// <summary>
    ///     Allow a text box to only accept numbers, verifying every key pressed
    /// </summary>
    public class LimitTextBoxToIntegerBehavior : Behavior<TextBox>
    {
        #region Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewTextInput += this.PreviewTextInputHandler;
            DataObject.AddPastingHandler(this.AssociatedObject, this.PastingHandler);
            // Space is blocked on key down rather than through the text check below.
            this.AssociatedObject.PreviewKeyDown += PreviewKeyDownHandler;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.PreviewTextInput -= this.PreviewTextInputHandler;
            this.AssociatedObject.PreviewKeyDown -= PreviewKeyDownHandler;
            DataObject.RemovePastingHandler(this.AssociatedObject, this.PastingHandler);
        }

        /// <summary>
        ///     Disable input with space
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private static void PreviewKeyDownHandler(object sender, KeyEventArgs e)
        {
            // Swallows only the space key; every other key goes on to the text check.
            e.Handled = e.Key == Key.Space;
        }

        private void PreviewTextInputHandler(object sender, TextCompositionEventArgs e) => e.Handled = !this.IsTextAllowed(e.Text);

        private void PastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            // Rejects a paste that carries no text, as well as text that fails the same check as
            // typing.
            if (!e.DataObject.GetDataPresent(DataFormats.Text)
                || !this.IsTextAllowed(Convert.ToString(e.DataObject.GetData(DataFormats.Text))))
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        ///     The is text allowed.
        /// </summary>
        /// <param name="text">
        ///     The text to check.
        /// </param>
        /// <returns>
        ///     Returns true if the text is valid, else false
        /// </returns>
        private bool IsTextAllowed(string text)
        {
            // The check runs on what the helper returns for this box and this input, given the
            // Insert key's toggle state.
            var input = TextBoxBehaviorHelper.ProcessStringReplacement(
                this.AssociatedObject,
                text,
                Keyboard.IsKeyToggled(Key.Insert));

            // A lone minus sign is let through so a negative number can be started; int.TryParse
            // also rejects values outside the Int32 range, e.g. 2147483648.
            return input == "-" || int.TryParse(input, out _);
        }

        #endregion
    }
}
