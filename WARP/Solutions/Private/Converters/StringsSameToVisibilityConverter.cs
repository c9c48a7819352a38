using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace TelriRa.AutomationPortal.Solutions.Private.Converters
{
    /// <summary>
    /// Converter returning visible when a string value equals the converter parameter.
    /// </summary>
    internal class StringsSameToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value { get; set; }


        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is Visible only when the value is a string equal to the parameter. String
            // equality here is ordinal and case-sensitive, so a non-string parameter never
            // matches. Collapsed also removes the element from layout, unlike Hidden.
            return !(value is string) || (value == null) || !value.Equals(parameter) ? Visibility.Collapsed : Visibility.Visible;           
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This converter is one-way only; any binding that writes back will throw.
            throw new NotSupportedException();
        }
    }
}
