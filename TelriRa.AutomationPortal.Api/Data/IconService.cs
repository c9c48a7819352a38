/*
 * Looks up the Windows shell icon for a file extension in the HKEY_CLASSES_ROOT registry and
 * returns it as a WPF ImageSource. The public method delegates to a static lookup. The lookup
 * follows the extension's default value to its class key and reads an icon location string. It
 * then extracts the icon with Shell32, converts it to a bitmap and destroys the native handle. A
 * missing registry key gives null. The class is exported through MEF as IIconService.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using TelriRa.AutomationPortal.Api.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using Microsoft.Win32;

namespace TelriRa.AutomationPortal.Api.Data
{
    [Export(typeof(IIconService))]
    class IconService : IIconService
    {
        [DllImport("Shell32.dll")]
        static extern int ExtractIconEx(string sFile, int iIndex, IntPtr[] piLargeVersion,
        IntPtr[] piSmallVersion, uint amountIcons);

        [DllImport("User32.dll")]
        static extern bool DestroyIcon(IntPtr hIcon);

        public ImageSource GetIconForFileExtension(string extension, ShellIconSize iconSize)
        {
            return FindIconForFilename(extension, iconSize);
        }

        private static ImageSource FindIconForFilename(string extension, ShellIconSize iconSize)
        {
            // The extension is opened directly as a subkey name, so it needs its leading dot, e.g.
            // ".txt".
            var k = Registry.ClassesRoot.OpenSubKey(extension);
            if (k == null) return null;
            var value = Convert.ToString(k.GetValue(null));
            var key = Registry.ClassesRoot.OpenSubKey(value);
            if (key == null) return null;
                           
            // When the class key has no open\application subkey, the lookup falls back to the
            // DefaultIcon of the CLSID named under exefile\shellex.
            var key2 = key.OpenSubKey("open\\application");
            if (key2 == null)
            {
                var command = key.OpenSubKey("exefile\\shellex");
                if (command == null) return null;

                var comandText = @"CLSID\" + Convert.ToString(command.GetValue(null)) + @"\DefaultIcon";
                key2 = Registry.ClassesRoot.OpenSubKey(comandText);
                if (key2 == null) return null;
            }

            // A location such as "C:\x.dll,3" splits into the file path and icon index 3; without
            // a comma, index 0 is used.
            var iconLocation = Convert.ToString(key2.GetValue(null)).Split(',');
            var iconIndex = iconLocation.Length > 1 ? int.Parse(iconLocation[1]) : 0;
            var iconPointerArray = new IntPtr[1];

            // Only the array for the requested size is passed, so one handle is extracted.
            if (ExtractIconEx(iconLocation[0], iconIndex, iconSize == ShellIconSize.LargeIcon ? iconPointerArray : null,
                iconSize == ShellIconSize.SmallIcon ? iconPointerArray : null, 1) > 0)
            {
                try
                {
                    return Imaging.CreateBitmapSourceFromHIcon(
                              iconPointerArray[0],
                              Int32Rect.Empty,
                              BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    // The handle from ExtractIconEx is freed even if the conversion throws;
                    // otherwise it would leak.
                    DestroyIcon(iconPointerArray[0]);
                }
            }
            return null;
        }
    }
}
