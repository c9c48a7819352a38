#region Usings

using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using TelriRa.CommonSystemServices.Assertion;

#endregion

namespace TelriRa.AutomationPortal.Workspace.Private.Converters
{
    /// <summary>
    /// Converts a collection to a <see cref="PointCollection"/>.
    /// </summary>
    [ValueConversion(typeof(IEnumerable<Point>), typeof(PointCollection))]
    internal class ConnectionPathConverter : IValueConverter
    {
        #region Public methods

        /// <summary>
        /// Converts a collection to a <see cref="PointCollection"/>.
        /// </summary>
        /// <param name="value">The instance to convert.</param>
        /// <param name="targetType">The type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// The point collection.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="value"/> is null</exception>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null fails the assertion instead of producing an empty collection.
            Assert.IsNotNull(value);
            
            // The value must implement IEnumerable<Point>, or the cast throws
            // InvalidCastException. The points are copied into a new PointCollection, so later
            // changes to the source sequence show only after the binding converts again.
            return new PointCollection((IEnumerable<Point>)value);
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// Will not return a value.
        /// </returns>
        /// <exception cref="System.NotSupportedException">Is always thrown.</exception>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: any binding that writes back through this converter throws.
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
