using System;
using System.Globalization;
using System.Windows.Data;
using TelriRa.Common.Messages;


namespace TelriRa.AutomationPortal.Messages.Private.Converters
{
    /// <summary>
    /// Converts a <see cref="LogLevel"/> value into something we can bind the icon property to in the messages view.
    /// </summary>
    internal class LogLevelToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the value is null or not a LogLevel.
            var logLevel = (LogLevel)value;

            // The enum member name becomes the file name, so a level named X needs an /Icons/X.png
            // resource.
            return string.Format("pack://application:,,,/Icons/{0}.png", logLevel);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding is one-way only.
            throw new NotSupportedException();
        }
    }
}
