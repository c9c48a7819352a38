using System;
using System.Globalization;
using System.Windows;

namespace TelriRa.AutomationPortal.Workspace.Private.Converters
{
    internal partial class ResolutionConverter
    {
        /// <summary>
        /// A <see cref="Size"/> as the text "<c>width</c>x<c>height</c>" that <see cref="ConvertBack"/> reads.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Sizes are truncated, not rounded, so 1920.7 by 1080.2 gives "1920x1080". A value
            // that is not a Size gives null.
            return value is Size size ? string.Format(CultureInfo.InvariantCulture, "{0}x{1}", (int)size.Width, (int)size.Height) : null;
        }
    }
}
