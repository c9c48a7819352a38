/*
 * Reads one typed registry value. It opens the base key for the chosen hive and view, then opens
 * the subkey named by RegistryKey.Name, and returns the value named by ValueName or the caller's
 * default.
 */
using System.ComponentModel.Composition;

using TelriRa.CommonSystemServices.Assertion;
using JetBrains.Annotations;



namespace TelriRa.CommonSystemServices.Registry
{
    [Export(typeof(IRegistryService))]
    public class RegistryService : IRegistryService
    {
        public T GetValue<T>(IO.RegistryHive hive, [NotNull] RegistryKey key, IO.RegistryView registryView, T defaultValue)
        {
            Assert.IsNotNull(key, nameof(key));

            using (Microsoft.Win32.RegistryKey localKey = OpenBaseKey(hive, registryView))
            {
                if (localKey == null)
                { return defaultValue; }

                using (Microsoft.Win32.RegistryKey? realKey = localKey.OpenSubKey(key.Name))
                {
                    if (realKey == null)
                    { return defaultValue; }

                    // The default is also returned when the value itself is absent. A stored value
                    // of another type makes the cast throw; for example, a DWORD read as long
                    // fails to unbox.
                    return (T) realKey.GetValue(key.ValueName, defaultValue);
                }
            }
        }

        private static Microsoft.Win32.RegistryKey OpenBaseKey(IO.RegistryHive hive, IO.RegistryView registryView)
        {
            return Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryConverter.Convert(hive), RegistryConverter.Convert(registryView));
        }
    }
}
