using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace TelriRa.IODeviceTypePlugin
{
    /// <summary>
    /// This class converts different booleans.
    /// </summary>
    /// <typeparam name="T">The type of value.</typeparam>
    public partial class BooleanConverter<T> : IValueConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanConverter{T}"/> class.
        /// </summary>
        /// <param name="trueValue">The value if boolean is true.</param>
        /// <param name="falseValue">The value if boolean is false.</param>
        public BooleanConverter(T trueValue, T falseValue)
        {
            this.True = trueValue;
            this.False = falseValue;
        }

        /// <summary>
        /// Gets or sets the value if boolean is true.
        /// </summary>
        public T True { get; set; }

        /// <summary>
        /// Gets or sets the value if boolean is false.
        /// </summary>
        public T False { get; set; }

        /// <summary>
        /// Converts a value back to a boolean.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>True if the value equals the true value; otherwise false.</returns>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-T value returns false instead of throwing on the cast. Any value other
            // than True reads as false, even one matching neither True nor False. With
            // InvertBooleanConverter (True = false), ConvertBack(false) gives true.
            return value is T && EqualityComparer<T>.Default.Equals((T)value, this.True);
        }
    }
}
