/*
 * Converter that returns true for any input value, target type or parameter. It works only one
 * way: converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

#pragma warning disable CS1591

namespace TelriRa.AutomationPortal.MainToolbar.Private.Converters
{
	class AlwaysTrueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) { return true; }
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotSupportedException(); }
	}
}

#pragma warning restore CS1591
