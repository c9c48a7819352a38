/*
 * Combines up to three bound booleans into a Visibility. The first is an expanded flag, and the
 * remaining ones must all be true as well; in a WPF designer the element is always shown.
 */
#region Usings

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

#endregion

namespace TelriRa.AutomationPortal.Workspace.Private.Converters
{
    /// <inheritdoc />
    internal class MultiVisibilityConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool value = false;

            // The default of the design-mode property is true when hosted in a WPF designer, so
            // previews show the element regardless of bindings.
            if (DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue as bool? ?? false)
            {
                return Visibility.Visible;
            }

            // Non-bool values, including UnsetValue, count as false.
            var expanded = values[0] as bool? ?? false;

            // With a single value, value stays false and the result is Collapsed; {true, true}
            // gives Visible, {true, true, false} gives Collapsed.
            if (values.Length >= 2)
            {
                value = values[1] as bool? ?? false;
            }

            // Needs exactly three, so any fourth or later value is ignored.
            if (values.Length == 3)
            {
                value = value && (values[2] as bool? ?? false);
            }

            return value && expanded ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
