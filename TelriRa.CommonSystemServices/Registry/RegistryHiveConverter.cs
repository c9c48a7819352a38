/*
 * Parses a hive name string into IO.RegistryHive, accepting only the two names matched below.
 */
using System;



namespace TelriRa.CommonSystemServices.Registry
{
    public static class RegistryHiveConverter
    {
        public static IO.RegistryHive Convert(string hive)
        {
            // The comparison is exact and case-sensitive: "LocalMachine" converts, while
            // "localmachine" or null reaches the throw below.
            if (hive == nameof(IO.RegistryHive.LocalMachine))
            {
                return IO.RegistryHive.LocalMachine;
            }
            else if (hive == nameof(IO.RegistryHive.CurrentUser))
            {
                return IO.RegistryHive.CurrentUser;
            }
            else
            {
                throw new InvalidCastException("'" + hive + "' has no valid cast to RegistryHive");
            }
        }
    }
}
