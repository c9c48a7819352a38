/*
 * One-way WPF converter that reports whether the bound value, read as an integer, is smaller than
 * the converter parameter.
 */
using System;
using System.Windows.Data;

namespace TelriRa.AutomationPortal.DocumentExplorer.Private.Converters
{
    internal class IsLessThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int valueInteger;
            int parameterInteger;

            try
            {
                // Convert.ToInt32 accepts numeric strings, so value 3 with parameter "5" gives
                // true. A non-numeric string gives false. Only FormatException is caught, so other
                // conversion errors propagate.
                valueInteger = System.Convert.ToInt32(value);
                parameterInteger = System.Convert.ToInt32(parameter);
            }
            catch (FormatException)
            {
                return false;            
            }
            return (valueInteger < parameterInteger);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
