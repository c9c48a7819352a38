using Microsoft.Win32;
namespace TelriRa.CommonSystemServices.Registry
{
    /// <summary>
    /// Interface for a service
    /// </summary>
    public interface IRegistryService
    {
        /// <summary>
        /// Get value from key in hive
        /// </summary>
        /// <typeparam name="T">The type to query the registry for</typeparam>
        /// <param name="hive">The registry hive</param>
        /// <param name="key">The registry key</param>
        /// <param name="registryView">Register view</param>
        /// <param name="defaultValue">If the default value can't be retrieved from the specified location</param>
        /// <returns>Value in specified hive and key</returns>
        T GetValue<T>(IO.RegistryHive hive, RegistryKey key, IO.RegistryView registryView = IO.RegistryView.Registry32, T defaultValue = default(T));
    }
}

namespace TelriRa.CommonSystemServices.IO
{
    /// <summary>
    /// RegistryHive enum is a subset of the Microsoft.Win32.RegistryHive enum
    /// </summary>
    public enum RegistryHive
    {
        /// <summary>
        /// The HKEY_CURRENT_USER registry hive
        /// </summary>
        CurrentUser,

        /// <summary>
        /// The HKEY_LOCAL_MACHINE registry hive
        /// </summary>
        LocalMachine
    }

    /// <summary>
    /// Values equal those of Microsoft.Win32.RegistryView, so a cast maps one onto the other.
    /// GetValue defaults to Registry32 when no view is given. The hive enum offers only CurrentUser
    /// and LocalMachine, so other hives cannot be asked for.
    /// </summary>
    public enum RegistryView
    {
        /// <summary>
        /// The 64-bit registry view.
        /// </summary>
        Registry64 = 0x100,

        /// <summary>
        /// The 32-bit registry view.
        /// </summary>
        Registry32 = 0x200
    }
}
