/*
 * One-way WPF converter that negates a bound boolean; converting back is not supported.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Data;

namespace TelriRa.AutomationPortal.DocumentExplorer.Private.Converters
{
    /// <summary>
    /// Converter that inverts a boolean expression.
    /// </summary>
    internal class InvertBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast requires a bool; null or any other type throws instead of yielding
            // a value.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
