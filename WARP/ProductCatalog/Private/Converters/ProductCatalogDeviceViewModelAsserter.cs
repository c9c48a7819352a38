/*
 * Passes a bound value through only when it is a ProductCatalogDeviceViewModel and yields null for
 * anything else, including null, so the binding target sees that view model or nothing; converting
 * back always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TelriRa.AutomationPortal.ProductCatalog.Private.Converters
{
    internal class ProductCatalogDeviceViewModelAsserter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ViewModels.ProductCatalogDeviceViewModel)
            {
                return value;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
