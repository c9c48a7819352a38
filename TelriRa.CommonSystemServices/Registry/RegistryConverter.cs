/*
 * Maps this library's IO.RegistryHive and IO.RegistryView values onto the Microsoft.Win32 enums
 * needed to open registry base keys.
 */
using System;

using Microsoft.Win32;



namespace TelriRa.CommonSystemServices.Registry
{
    public static class RegistryConverter
    {
        public static RegistryHive Convert(IO.RegistryHive hive)
        {
            switch (hive)
            {
                case IO.RegistryHive.LocalMachine:
                    return RegistryHive.LocalMachine;
                case IO.RegistryHive.CurrentUser:
                    return RegistryHive.CurrentUser;
            }

            // Only LocalMachine and CurrentUser map; any other hive value reaches this line and
            // throws.
            throw new InvalidOperationException(hive.ToString() + " value cannot be converted to RegistryHive.");
        }

        public static RegistryView Convert(IO.RegistryView view)
        {
            switch (view)
            {
                case IO.RegistryView.Registry32:
                    return RegistryView.Registry32;
                case IO.RegistryView.Registry64:
                    return RegistryView.Registry64;
            }

            // Unlike the hive conversion, an unmatched view falls back to Default instead of
            // throwing.
            return RegistryView.Default;
        }
    }
}
