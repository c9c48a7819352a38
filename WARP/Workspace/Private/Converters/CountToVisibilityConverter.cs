/*
 * Shows an element only when a bound count is nonzero; converting back yields UnsetValue.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

#endregion

namespace TelriRa.AutomationPortal.Workspace.Private.Converters
{
    /// <inheritdoc />
    internal class CountToVisibilityConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast needs a boxed int, so null or a long would throw; a negative count
            // such as -1 is nonzero and gives Visible.
            return (int) value == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
