/*
 * Maps a value to the converter's True or False result.
 */
using System;
using System.Globalization;

namespace TelriRa.AutomationPortal.Workspace.Private.Converters
{
    internal partial class BooleanConverter<T>
    {
        /// <inheritdoc/>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives True; null, false and any non-bool value give False.
            return value is bool && (bool)value ? True : False;
        }
    }
}
