namespace TelriRa.Common.Commands
{
    using System;
    using Microsoft.Practices.Prism.Commands;

    #region Other

    /// <summary>
    ///     A UndoUnit with commands specified by the caller.
    /// </summary>
    public class UndoUnitCommand : DelegateCommand
    {
        /// <summary>
        /// Fixed at construction; Text and ToString both return it, so list controls that show the
        /// command without a template display this text.
        /// </summary>
        private readonly string text;

        /// <summary>
        ///     Initializes a new instance of the <see cref="UndoUnitCommand"/> class.
        /// </summary>
        /// <param name="text">Text for the UI.</param>
        /// <param name="executeMethod">Called to perform the command.</param>
        public UndoUnitCommand(string text, Action executeMethod)
            : base(executeMethod)
        {
            this.text = text;
        }

        /// <summary>
        ///     Gets the text to show in the UI.
        /// </summary>
        public string Text
        {
            get
            {
                return this.text;
            }
        }

        /// <summary>
        ///     Returns the text to show in the UI.
        /// </summary>
        /// <returns>The text to show in the UI.</returns>
        public override string ToString()
        {
            return this.text;
        }
    }

    #endregion
}
