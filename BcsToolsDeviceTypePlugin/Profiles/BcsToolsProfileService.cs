/*
 * Reads a CoDeSys installation's profile list and, through a MEF export, lists its profiles and
 * saves a chosen profile with an added "BCSTools" controlled extension to a per-user W_ARP.profile
 * file. The profile list is built through reflection by GetList, and null from it ends each public
 * call early. CreateTemporaryProfile also copies two target-settings XML files from the
 * installation into a per-user "BCS Tools" folder.
 */
using TelriRa.CoDeSysDeviceTypePlugin.Profiles;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using _3S.CoDeSys.Core.Components;

namespace TelriRa.BcsToolsDeviceTypePlugin.Profiles
{
    [Export(typeof(IBcsToolsProfileService))]
    public class BcsToolsProfileService : IBcsToolsProfileService, ICodesysProfileService
    {
        const string dm = "BCS Tools";
        [ImportingConstructor]
        public BcsToolsProfileService()
        {
        }

        /// <summary>
        /// Built on each read from the roaming application-data folder, for example
        /// AppData\Roaming\TelriRa\BCS Tools\W_ARP.profile.
        /// </summary>
        public string WarpProfile { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelriRa", "BCS Tools", "W_ARP.profile"); } }


        public void CreateTemporaryProfile(string codesysPath, string profileName)
        {
            var originalProfileList = GetList(codesysPath);
            if (originalProfileList == null)
                return;

            #region Create specific profile:
            // A ComponentManager is constructed only when Singleton is null; the new instance is
            // not stored here.
            if (ComponentManager.Singleton == null)
            {
                new ComponentManager();
            }
            var profile = originalProfileList.GetProfile(profileName);

            //Create BCS Target Profile folder
            string targetSubFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BCS Tools");

            // The extension is tagged with this assembly's version, so a rebuilt plugin writes a
            // different version into the saved profile.
            profile.AddControlledExtension("BCSTools", Guid.Parse("9df9b16f-6696-492c-9d5b-105453ac6f04"), Assembly.GetExecutingAssembly().GetName().Version);
            originalProfileList.SaveProfile(WarpProfile, profile);

            if (!Directory.Exists(targetSubFolder))
                Directory.CreateDirectory(targetSubFolder);

            var filesTocopy = new[]
            {
                Path.Combine(Path.GetDirectoryName(codesysPath),"Config","TargetSettings","FirmwareUpdate.xml"),
                Path.Combine(Path.GetDirectoryName(codesysPath),"Config","TargetSettings","ExplorePortsNew.xml")
            };

            for (int i = 0; i < filesTocopy.Length; i++)
            {
                var fileName = filesTocopy[i];
                // Missing source files are skipped silently, so zero, one or both files may be
                // copied.
                if (!File.Exists(fileName))
                    continue;

                // The path separators of WarpProfile become '$', so "C:\A\W_ARP.profile" turns
                // into "C$A$W_ARP.profile".
                var newFileName = Path.GetFileName(fileName).Replace(".profile", $"_{WarpProfile.Replace(@":\", @"$").Replace(@"\", @"$")}.profile");

                // Overwrites an existing copy of the same name.
                File.Copy(fileName, Path.Combine(targetSubFolder, newFileName), true);
            }
            #endregion

        }

        public string[] GetProfiles(string path)
        {
            ProfileList profiles = GetList(path);
            if (profiles == null)
                return new string[0];

            return profiles.GetProfiles();
        }

        public string GetDefaultProfile(string path)
        {
            // The last name in the list counts as the default; with no profiles this gives null.
            return GetProfiles(path).LastOrDefault();
        }
        private ProfileList GetList(string path)
        {
            try
            {
                // The list file is looked up relative to the directory that holds the given path,
                // not the path itself.
                return CreateInstance<ProfileList>(Path.GetDirectoryName(path), "Targets\\3SProfileList.xml");
            }
            catch (Exception)
            {
                // Any failure, including a missing file or constructor, is reported as null.
                return null;
            }
        }

        private static T CreateInstance<T>(params object[] parameters)
        {
            Type type = typeof(T);
            // Calls a non-public instance constructor whose parameters match the given arguments.
            return (T)type.Assembly.CreateInstance(type.FullName, false, BindingFlags.Instance | BindingFlags.NonPublic, null, parameters, null, null);
        }
    }
}
