/*
 * Value converter that turns a bool into one of two values fixed at construction, and maps those
 * values back to a bool.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TelriRa.ValriTec.WarpPlugin.Workspace.Converters
{
    public class BooleanConverter<T> : IValueConverter
    {
        public BooleanConverter(T trueValue, T falseValue)
        {
            True = trueValue;
            False = falseValue;
        }

        private T True { get; }
        private T False { get; }

        /// <summary>
        /// Only a boxed true yields True; false, null and any non-bool yield False.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? True : False;

        /// <summary>
        /// Returns true only when object.Equals finds the value equal to True; every other value
        /// gives false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Equals(value, True);

    }
}
