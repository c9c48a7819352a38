using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;

namespace TelriRa.AutomationPortal.Api.Naming
{
    /// <summary>
    /// Object names double as the names of their sub-project folders (see IProjectPropertiesService.GetRelativeNewSubprojectPath),
    /// so names are compared like Windows file names and may not hold characters that a file name cannot hold.
    /// </summary>
    [Export(typeof(IUniqueNameCreator))]
    internal class UniqueNameCreator : IUniqueNameCreator
    {
        /// <summary>
        /// Read once for the type and shared by all calls.
        /// </summary>
        private static readonly char[] s_InvalidCharacters = Path.GetInvalidFileNameChars();

        public string Create(string name, IEnumerable<string> existingNames)
        {
            var existing = ToSet(existingNames);
            // The comparison ignores case, so "controller" counts as taken when "Controller"
            // exists.
            return existing.Contains(name) ? CreateWithNumberSuffix(name, existing) : name;
        }

        public string CreateCopy(string name, IEnumerable<string> existingNames, bool isDevice)
        {
            // The name itself is the default, so a device name that cleans down to nothing is kept
            // unchanged.
            return Create(isDevice ? ApplyNamingRules(name, name) : name, existingNames);
        }

        public string CreateWithNumberSuffix(string name, IEnumerable<string> existingNames)
        {
            var existing = ToSet(existingNames);
            name = name ?? string.Empty;
            // "Controller12" splits into "Controller" and 12; with Controller12 and Controller13
            // taken, the result is "Controller14".
            var baseName = name.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            // Without trailing digits the rest is empty and parsing fails, so the whole name gets
            // suffix 1. Digit runs too large for int also fail, so "Pump99999999999" becomes
            // "Pump999999999991".
            if (!int.TryParse(name.Substring(baseName.Length), out var number))
            {
                baseName = name;
                number = 1;
            }

            // The loop ends because existing is finite and each step tries a new number.
            while (existing.Contains(baseName + number))
            {
                number++;
            }

            return baseName + number;
        }

        public string ApplyNamingRules(string name, string defaultName)
        {
            // Invalid characters are removed, not replaced, so "Pump:1" becomes "Pump1"; a null
            // name, or one left empty after trimming, gives defaultName.
            var cleaned = new string((name ?? string.Empty).Where(c => Array.IndexOf(s_InvalidCharacters, c) < 0).ToArray()).Trim();
            return cleaned.Length > 0 ? cleaned : defaultName;
        }

        private static HashSet<string> ToSet(IEnumerable<string> names)
        {
            // A case-insensitive set is reused as is, so Create's call into CreateWithNumberSuffix
            // builds no second set; a null list and null names are dropped.
            return names is HashSet<string> set && set.Comparer == StringComparer.OrdinalIgnoreCase
                ? set
                : new HashSet<string>((names ?? Enumerable.Empty<string>()).Where(n => n != null), StringComparer.OrdinalIgnoreCase);
        }
    }
}
