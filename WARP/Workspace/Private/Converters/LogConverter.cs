#region Using Statements

using TelriRa.CommonSystemServices.Assertion;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

#endregion Using Statements

namespace TelriRa.AutomationPortal.Workspace.Private.Converters
{
    /// <summary>
    /// Applies the logarithm function to its operand.
    /// For the inverse function applies the power function.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    internal class LogConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the multiplicative factor.
        /// </summary>
        /// <value>
        /// The scale factor.
        /// </value>
        public double ScaleFactor { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogConverter"/> class.
        /// </summary>
        public LogConverter()
        {
            // A factor of 1 makes Convert a plain base-10 logarithm.
            ScaleFactor = 1;
        }

        /// <summary>
        /// Applies the logarithm function to its operand.
        /// </summary>
        /// <param name="value">Operand..</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">Culture information.</param>
        /// <returns>The result of applying the logarithm function to the input value.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="value"/> is null</exception>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Result is log10(ScaleFactor * value). For example, ScaleFactor 2 and value 50 give
            // 2. A zero product gives negative infinity and a negative product gives NaN. The
            // value must be a boxed double, so an int throws on unboxing.
            Assert.IsNotNull(value);

            // cast operand to double
            double operand = (double)value;

            // apply log function
            return System.Math.Log10(ScaleFactor * operand);
        }

        /// <summary>
        /// Applies the power function to its operand. This reverses the method Convert.
        /// </summary>
        /// <param name="value">Operand.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">Culture information.</param>
        /// <returns>
        /// The result of applying the power function to the input value.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="value"/> is null</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inverse of Convert: 10^value / ScaleFactor. For example, 2 with ScaleFactor 2 gives
            // 50. A ScaleFactor of zero gives infinity.
            Assert.IsNotNull(value);

            // cast operand to double
            double operand = (double)value;

            // apply power function
            return (System.Math.Pow(10, operand) / ScaleFactor);
        }
    }
}
