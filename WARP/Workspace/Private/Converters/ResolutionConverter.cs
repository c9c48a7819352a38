/*
 * Parses text of the form width x height, such as 1920x1080, back into a Size; empty or malformed
 * text yields null.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

#endregion

namespace TelriRa.AutomationPortal.Workspace.Private.Converters
{
    /// <summary>
    /// Converts a text string to Size type.
    /// </summary>
    internal partial class ResolutionConverter : IValueConverter
    {
        #region Public Methode

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Size result;

            string text = value as string;

            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            // Splits on lowercase 'x' only: "1920X1080" yields one part and "1x2x3" three, and
            // both return null.
            string[] dimentions = text.Split('x');

            if (dimentions.Length != 2)
            {
                return null;
            }

            int width;

            // TryParse uses the current culture and accepts surrounding whitespace and a sign, so
            // " 800 x 600 " parses; a negative number passes here but new Size rejects it with an
            // exception.
            if (!Int32.TryParse(dimentions[0], out width))
            {
                return null;
            }

            int height;

            if (!Int32.TryParse(dimentions[1], out height))
            {
                return null;
            }

            result = new Size(width, height);

            return result;
        }

        #endregion
    }
}
