/*
 * One-way WPF converter that turns an HTML string into plain text by removing tags and then
 * decoding entities.
 */
using System;
using System.Windows.Data;
using System.Text.RegularExpressions;
using System.Web;

namespace TelriRa.AutomationPortal.DocumentExplorer.Private.Converters
{
    internal class RemoveHtmlTagsConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null and any non-string value are rejected with an exception rather than passed
            // through.
            if (!(value is string))
                throw new Exception("Value is not a string type");

            // The lazy pattern ends each match at the first '>'. Tags are stripped before
            // decoding, so "<b>A&amp;B</b>" becomes "A&B".
            return HttpUtility.HtmlDecode(Regex.Replace((string)value, "<.*?>", String.Empty));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion IValueConverter Members
    }
}
