namespace TelriRa.CoDeSysDeviceTypePlugin.Profiles
{
    /// <summary>
    /// Profile manager for the plugin.
    /// </summary>
    public interface ICodesysProfileService
    {
        /// <summary>
        /// Gets the codesys profile path.
        /// </summary>
        string WarpProfile { get; }

        /// <summary>
        /// Gets the available profiles from a given path.
        /// </summary>
        /// <param name="path">The path to search the profiles.</param>
        /// <returns>An array with the profile names.</returns>
        string[] GetProfiles(string path);

        /// <summary>
        /// Gets the default profile of a given Codesys installation.
        /// </summary>
        /// <param name="path">>The path of the Codesys installation.</param>
        /// <returns>The default profile.</returns>
        string GetDefaultProfile(string path);

        /// <summary>
        /// Creates the temporary profile.
        /// </summary>
        /// <param name="codesysPath">The codesys path in which it will be created the temporary profile.</param>
        /// <param name="profile">The profile name.</param>
        void CreateTemporaryProfile(string codesysPath, string profile);
    }
}
