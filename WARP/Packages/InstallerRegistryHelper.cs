using System;
using System.Linq;
using System.Text;

namespace TelriRa.AutomationPortal.Packages
{
    using Microsoft.Win32;

    /// <summary>
    /// Helper for getting product codes from registry
    /// </summary>
    internal static class InstallerRegistryHelper
    {
        /// <summary>
        /// Under this key each subkey name is a packed upgrade code and its value names are packed
        /// product codes.
        /// </summary>
        private const string UpgradeCodeRootPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes";

        /// <summary>
        /// Segment lengths over the 32 hex digits of a dashless GUID: 8, 4, 4, then eight byte
        /// pairs, summing to 32. Reversing each segment converts between the Windows and installer
        /// forms, and the same reversal undoes itself.
        /// </summary>
        private static readonly int[] guidStructure = { 8, 4, 4, 2, 2, 2, 2, 2, 2, 2, 2 };

        /// <summary>
        /// Get the associated product code
        /// The upgrade code is usually used to allow upgrades but not reinstallation
        /// </summary>
        /// <param name="upgradeCode">Upgrade code. Note this is the Windows format and not the MSI format</param>
        /// <returns>Product code. Again Windows format not MSI</returns>
        public static Guid? GetProductCodeFromUpgradeCode(Guid upgradeCode)
        {
            var currentUpgradeCodeKey = Registry.LocalMachine.OpenSubKey(UpgradeCodeRootPath);
            var upgradeCodeValue = GetUpgradeCodeValue(upgradeCode);
            if (currentUpgradeCodeKey == null)
            {
                return null;
            }

            var upgradeKeyNames = currentUpgradeCodeKey.GetSubKeyNames();
            // Scans every subkey rather than opening the name directly; only the first value name
            // of the matching key is returned.
            for (var i = 0; i < upgradeKeyNames.Length; i++)
            {
                var currentUpgradeKeyName = upgradeKeyNames[i];
                var currentUpgradeKey = currentUpgradeCodeKey.OpenSubKey(currentUpgradeKeyName);
                if (currentUpgradeKey != null)
                {
                    var valueNames = currentUpgradeKey.GetValueNames();
                    // Compared ignoring case because Guid.ToString yields lowercase hex, which may
                    // differ in case from the registry names.
                    if (valueNames.Any() && currentUpgradeKeyName.Equals(upgradeCodeValue, StringComparison.OrdinalIgnoreCase))
                    {
                        return GetProductCodeFromRegistryString(valueNames.First());
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Get the product code from the subfolders in the registry
        /// </summary>
        /// <param name="productCode">Product code. Windows format, not MSI</param>
        /// <returns>Product code. Windows format, not MSI</returns>
        public static Guid? GetProductCodeFromRegistry(Guid productCode)
        {
            // The same segment packing applies to product codes as to upgrade codes.
            var productCodeValue = GetUpgradeCodeValue(productCode);

            var currentProductCodeKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products");
            if (currentProductCodeKey == null)
            {
                return null;
            }

            var productCodeKey = currentProductCodeKey.OpenSubKey(productCodeValue);
            if (productCodeKey == null)
            {
                return null;
            }

            var valueNames = productCodeKey.GetValueNames();
            if (!valueNames.Any())
            {
                return null;
            }

            return GetProductCodeFromRegistryString(valueNames.First());
        }

        /// <summary>
        /// Gets the value to look for in the registry
        /// </summary>
        /// <param name="code">Guid to get registry path for</param>
        /// <returns>Windows format Guid used by the installer as subfolder name</returns>
        private static string GetUpgradeCodeValue(Guid code)
        {
            return MyReverse(code, guidStructure);
        }

        /// <summary>
        /// Converts a Guid in Installer format (as used in registry) to Windows format
        /// </summary>
        /// <param name="guidInstallerFormat">Installer format guid</param>
        /// <returns>Windows format guid</returns>
        private static Guid GetProductCodeFromRegistryString(string guidInstallerFormat)
        {
            var standardizedGuid = guidInstallerFormat;

            // Only a 32-character dashless value can be unpacked; anything else throws
            // FormatException instead of returning null.
            if (guidInstallerFormat != null && guidInstallerFormat.Length == 32)
            {
                standardizedGuid = MyReverse(guidInstallerFormat, guidStructure);
            }
            else
            {
                throw new FormatException(@"The Guid format is invalid");
            }

            return Guid.Parse(standardizedGuid);
        }

        /// <summary>
        /// Reverses each segment of the value, the segment lengths being given by <paramref name="lstWordBreak"/>.
        /// </summary>
        /// <param name="word">Value to reverse; dashes are removed first</param>
        /// <param name="lstWordBreak">Lengths of the segments</param>
        /// <returns>The value with each segment reversed</returns>
        private static string MyReverse(object word, params int[] lstWordBreak)
        {
            // A Guid's default ToString includes dashes, which are removed so the segments line
            // up. The segment lengths must not exceed the value's length or Substring throws.
            var value = word.ToString().Replace("-", "");

            var result = new StringBuilder();
            var start = 0;
            for (int i = 0, j; i < lstWordBreak.Length; ++i)
            {
                j = lstWordBreak[i];

                // Each segment is reversed in place, e.g. "12345678" becomes "87654321" and "ab"
                // becomes "ba".
                result.Append(value.Substring(start, j).ToArray().Reverse().ToArray());
                start += j;
            }

            return result.ToString();
        }
    }
}
