#region Using Directives

using System;
using System.Globalization;
using System.Windows.Data;

#endregion

namespace TelriRa.AutomationPortal.Workspace.Private.Converters
{
    /// <summary>
    /// Converts zoom level (a number between 0 and 1) to text (percentage).
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    internal class ZoomLevelTextConverter : IValueConverter
    {
        #region Methods

        /// <summary>
        /// Converts a number between 0 and 1 where 0 is 0% and 1 is 100% to text where 1.0 is 100%.
        /// </summary>
        /// <param name="value">Value to convert from</param>
        /// <param name="targetType">Target type to convert to, must be type string</param>
        /// <param name="parameter">Must be null</param>
        /// <param name="culture">Culture information</param>
        /// <returns>Returns value (number) in percentage as an string</returns>
        /// <exception cref="System.ArgumentException">
        /// Thrown when <paramref name="targetType"/> is not type of string.
        /// or
        /// Thrown when <paramref name="parameter"/> is not null.
        /// </exception>

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only string targets are accepted, so the converter cannot feed a numeric property.
            if (targetType != typeof(string))
            {
                throw new ArgumentException($"Target type must be type of string but was {targetType}", nameof(targetType));
            }
            // Any non-null parameter is rejected, whatever its type.
            if (parameter != null)
            {
                throw new ArgumentException("Optional conversion parameter must be type of bool, not text or any other type but was " + parameter, nameof(parameter));
            }
            // The value must be a boxed double, so null or an int throws here.
            double zoomlvl = (double)value;
            // Rounds to whole percent, e.g. 0.456 gives 46. Midpoints round to even, so 0.125
            // gives 12. Values above 1 are not clamped, so 1.5 gives 150.
            double num = Math.Round(100d * zoomlvl, 0);
            // The culture formats the number, and the percent sign is appended as literal text.
            return string.Format(culture, "{0:0}%", num);
        }

        /// <summary>
        /// Converts text (percentage) value to zoom level. 
        /// </summary>
        /// <param name="value"> The value that is produced by the binding target</param>
        /// <param name="targetType"> The type to convert to</param>
        /// <param name="parameter"> The optional conversion parameter</param>
        /// <param name="culture"> Culture information</param>
        /// <returns>The <c>value</c> converted to the target type</returns>

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion Methods
    }
}
