/*
 * Looks up installed software by reading the per-product entries under the machine-wide Uninstall
 * registry key, matching each entry's DisplayName and parsing its DisplayVersion.
 * GetInstalledVersions gathers every parseable version whose name matches, and GetInstalledVersion
 * picks the highest of those. IsSoftwareInstalled only checks whether any DisplayName contains the
 * given text. GetFileVersion instead reads the version resource of a file on disk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

using Microsoft.Win32;

using TelriRa.CommonSystemServices.Assertion;

using JetBrains.Annotations;



namespace TelriRa.CommonSystemServices.Registry
{
    [Export(typeof(IInstalledSoftwareService))]
    public class InstalledSoftwareService : IInstalledSoftwareService
    {
        private const string UninstallRegistryKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        public Version GetFileVersion([NotNull] string path)
        {
            Assert.IsNotNull(path, nameof(path));
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(path);
            // The version is built from the four numeric file-version parts rather than from the
            // FileVersion string, so any text in that string plays no part.
            return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
        }

        public Version GetInstalledVersion(string softwareName, bool requireExactNameMatch = false)
        {
            List<Version> installedVersions = GetInstalledVersions(softwareName, requireExactNameMatch);

            // Version compares component by component numerically, so 2.10 sorts above 2.9; when
            // nothing matched, FirstOrDefault yields null.
            return installedVersions
                .OrderByDescending(v => v)
                .FirstOrDefault();
        }

        public List<Version> GetInstalledVersions(string softwareName, bool requireExactNameMatch = false)
        {
            List<Version> installedVersions = new List<Version>();
            // The name is lowercased once so the DisplayName comparisons below ignore case; an
            // empty name is contained in every DisplayName and so matches all entries.
            softwareName = softwareName.ToLower();

            using (Microsoft.Win32.RegistryKey? key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(UninstallRegistryKeyPath))
            {
                // A missing Uninstall key yields an empty list rather than an exception.
                if (key == null)
                { return installedVersions; }

                string[] subkeyNames = key.GetSubKeyNames();

                for (int i = 0; i < subkeyNames.Length; i++)
                {
                    string registrySubKeyName = subkeyNames[i];
                    using (Microsoft.Win32.RegistryKey? subkey = key.OpenSubKey(registrySubKeyName))
                    {
                        if (subkey != null && subkey.GetValue(@"DisplayName") != null)
                        {
                            // With requireExactNameMatch, "foo" no longer matches a DisplayName of
                            // "Foo Tools", only "Foo" itself; entries lacking a DisplayVersion are
                            // skipped either way.
                            if (subkey.GetValue(@"DisplayName").ToString().ToLower().Contains(softwareName) &&
                                (!requireExactNameMatch || subkey.GetValue(@"DisplayName").ToString().ToLower() == softwareName) &&
                                subkey.GetValue(@"DisplayVersion") != null)
                            {
                                // Values such as "7" or "1.2-beta" do not parse as a Version and
                                // are dropped without error.
                                if (Version.TryParse(subkey.GetValue(@"DisplayVersion").ToString(), out Version version))
                                {
                                    installedVersions.Add(version);
                                }
                            }
                        }
                    }
                }

                return installedVersions;
            }
        }

        public bool IsSoftwareInstalled(string softwareName)
        {
            using (Microsoft.Win32.RegistryKey? key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(UninstallRegistryKeyPath))
            {
                if (key == null)
                { return false; }

                string[] subkeyNames = key.GetSubKeyNames();

                for (int i = 0; i < subkeyNames.Length; i++)
                {
                    string registrySubKeyName = subkeyNames[i];
                    using (Microsoft.Win32.RegistryKey? subkey = key.OpenSubKey(registrySubKeyName))
                    {
                        if (subkey != null && subkey.GetValue(@"DisplayName") != null)
                        {
                            // Unlike GetInstalledVersions, this uses invariant upper-casing,
                            // ignores versions entirely and returns true at the first matching
                            // entry.
                            if ((subkey.GetValue(@"DisplayName").ToString().ToUpperInvariant().Contains(softwareName.ToUpperInvariant())))
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        }
    }
}
