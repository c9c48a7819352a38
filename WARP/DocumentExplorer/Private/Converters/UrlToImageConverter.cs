/*
 * Turns a file path or URL into the icon the system associates with its extension, for display
 * through WPF bindings. Icons are cached per extension in a static dictionary shared by all
 * converter instances, so each extension is resolved once. Resolving creates an empty temporary
 * file with that extension, reads its associated icon and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace TelriRa.AutomationPortal.DocumentExplorer.Private.Converters
{
   public class UrlToImageConverter : IValueConverter
    {
        /// <summary>
        /// Keys are the raw extension text, so ".PDF" and ".pdf" are cached separately.
        /// </summary>
        private static readonly Dictionary<string, BitmapSource> resourceDictionary = new Dictionary<string, BitmapSource>();
        private readonly BitmapSource m_MissingIcon = new BitmapImage(new Uri("pack://application:,,,/WARP;component/Images/Default%20Icon.png", UriKind.Absolute));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // In the designer no image is returned and no temporary file is created.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return DependencyProperty.UnsetValue;
            }

            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // For "C:\docs\report.pdf" the key is ".pdf"; a name without an extension yields an
            // empty key, which maps to the missing icon.
            var extension = Path.GetExtension(value.ToString());

            string key = extension;
            BitmapSource result;
            if (!resourceDictionary.TryGetValue(key, out result))
            {
                result = GetAssociatedIcon(key);
                resourceDictionary[key] = result;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private BitmapSource GetAssociatedIcon(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return m_MissingIcon;
            }

            string filePath = null;
            Icon icon = null;
            // A unique temp name plus the extension gives a file whose type the shell can look up.
            filePath = Path.Combine(Path.GetTempPath(), $"{Path.GetFileNameWithoutExtension(Path.GetTempFileName())}{key}");
            using (var _ = File.Create(filePath))
            {
            }

            icon = Icon.ExtractAssociatedIcon(filePath);
            File.Delete(filePath);
            if (icon == null)
            {
                return m_MissingIcon;
            }

            var source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // Freezing makes the cached bitmap read-only so it can be shared across bindings and
            // threads.
            source.Freeze();
            return source;
        }
    }
}
