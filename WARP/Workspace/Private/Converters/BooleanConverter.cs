#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

#endregion

namespace TelriRa.AutomationPortal.Workspace.Private.Converters
{
    /// <summary>
    /// Converts booleans to types.
    /// </summary>
    /// <typeparam name="T">
    /// Type to convert.
    /// </typeparam>
    /// <seealso cref="IValueConverter" />
    internal partial class BooleanConverter<T> : IValueConverter
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanConverter{T}"/> class.
        /// </summary>
        /// <param name="leftValue">The left value.</param>
        /// <param name="rightValue">The right value.</param>
        public BooleanConverter(T leftValue, T rightValue)
        {
            // The first argument is what true maps to and the second what false maps to. Derived
            // converters pick the pair.
            True = leftValue;
            False = rightValue;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the <c>True</c> value.
        /// </summary>
        /// <value>
        /// The convertion value of the true state in the boolean value.
        /// </value>
        public T True { get; set; }

        /// <summary>
        /// Gets or sets the <c>False</c> value.
        /// </summary>
        /// <value>
        /// The convertion value of the false state in the boolean value.
        /// </value>
        public T False { get; set; }

        #endregion

        #region IValueConverter Implementation

        /// <inheritdoc/>
        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Gives true only when the value is a T equal to True. Null, another type or the False
            // value all give false. For example, InvertBooleanConverter has True set to false, so
            // false converts back to true.
            return value is T && EqualityComparer<T>.Default.Equals((T)value, True);
        }

        #endregion
    }
}
