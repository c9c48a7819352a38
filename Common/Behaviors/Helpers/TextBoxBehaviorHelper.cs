using System;
using System.Linq;
using System.Windows.Controls;

namespace TelriRa.Common.Behaviors.Helpers
{
    /// <summary>
    /// Preforms an string replacement within a text box
    /// </summary>
    static class TextBoxBehaviorHelper
    {
        /// <summary>
        /// Processes a string replacement within <paramref name="source"/>
        /// </summary>
        /// <param name="source">The text box to do the action on</param>
        /// <param name="newString">String after string replacement</param>
        /// <param name="prefix">Should the string be prefixed?</param>
        internal static string ProcessStringReplacement(TextBox source, String newString, bool prefix)
        {
            // NOTE: DO NOT ESCAPE THESE VALUES : NEED THE WHOLE STRING!!!
            var source_beginOfStringSelection = source.CaretIndex;
            var source_endOfStringSelection = source.CaretIndex;

            // An existing selection is replaced by newString.
            if (source.SelectionLength > 0)
            {
                source_beginOfStringSelection = source.SelectionStart;
                source_endOfStringSelection = source.SelectionStart + source.SelectionLength;
            }
            else
            {
                if (prefix)
                {
                    // With no selection and prefix set, newString overwrites as many characters
                    // after the caret as it is long, stopping at the end of the text. For
                    // "abcdef", caret 2 and "XY", this gives "abXYef". Without prefix, it gives
                    // "abXYcdef".
                    source_endOfStringSelection = Math.Min(source.CaretIndex + newString.Length, source.Text.Length);
                }
            }

            var pptString = source.Text.Substring(0, source_beginOfStringSelection);
            var postString = source.Text.Substring(source_endOfStringSelection);

            // compile pre<new>post
            var concatString = pptString + newString + postString;
            
            // The text box itself is left unchanged.
            return concatString;
        }
    }
}
