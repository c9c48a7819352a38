/*
 * Turns a sequence of ContextMenuItemViewModel into WPF MenuItem controls for a binding. Each
 * item's header, command, parameter and name are copied, and an icon is built from its image URI;
 * converting back yields DependencyProperty.UnsetValue.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TelriRa.AutomationPortal.Workspace.Private.ViewModels;

#endregion

namespace TelriRa.AutomationPortal.Workspace.Private.Converters
{
    /// <summary>
    /// Converts View Models to WPF Controls Menu Item
    /// </summary>
    public class ContextMenuViewModelToMenuItemConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Select is lazy, so MenuItems are created each time the result is enumerated. A value
            // that is not such a sequence, including null, passes through unchanged via ?? value.
            // A null ImageSource leaves Icon null.
            return (value as IEnumerable<ContextMenuItemViewModel>)?.Select(x => new MenuItem
            {
                Header = x.Header,
                CommandParameter = x.Context,
                Command = x.Command,
                Name = x.CommandName,
                Icon =  x.ImageSource == null ? null : new Image
                {
                    Source = new BitmapImage(new Uri(x.ImageSource, UriKind.RelativeOrAbsolute))
                }
            }) ?? value;
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue tells WPF that no value was produced for the source.
            return DependencyProperty.UnsetValue;
        }
    }
}
