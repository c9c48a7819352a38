/*
 * Reads and writes CODESYS user profiles through the CODESYS ProfileList class. That class is
 * created by reflection through its non-public constructor, given the Profiles folder beside the
 * CODESYS executable path. GetProfiles deletes the profileCache.xml file in that folder first,
 * then lists names, hiding any ending in "_tmp". GetDefaultProfile picks from that list.
 * CreateTemporaryProfile loads a named profile, adds one controlled extension to it, and saves the
 * result to a fixed file under the user's application data folder. If the profile list cannot be
 * created, the methods return null, an empty array or nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using _3S.CoDeSys.Core.Components;

namespace TelriRa.CoDeSysDeviceTypePlugin.Profiles
{
    [System.ComponentModel.Composition.Export(typeof(ICodesysProfileService))]
    public class CodesysProfileService : ICodesysProfileService
    {
        const string WarpDeviceCategory = "WARP";

        [System.ComponentModel.Composition.ImportingConstructor]
        public CodesysProfileService()
        {
        }

        public string WarpProfile =>
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"3S Software",
                @"CODESYS",
                @"CODESYSProfile.profile");

        public void CreateTemporaryProfile(string codesysPath, string profileName)
        {
            var profileList = GetProfileList(codesysPath);
            // If the profile list cannot be built, nothing is created or saved.
            if (profileList is null)
            {
                return;
            }

            if (ComponentManager.Singleton is null)
            {
                // A ComponentManager is constructed when no singleton is set; the instance itself
                // is discarded.
                _ = new ComponentManager();
            }

            var profile = profileList.GetProfile(profileName);
            // The extension is registered under the WARP category with a fixed GUID and the
            // version of this plugin assembly.
            profile.AddControlledExtension(WarpDeviceCategory,
                Guid.Parse("6cb6e130-a3ca-4e64-866f-8b35b5a7bb9b"),
                Assembly.GetExecutingAssembly().GetName().Version);
            profileList.SaveProfile(WarpProfile, profile);
        }

        public string[] GetProfiles(string path)
        {
            TryDeleteProfileCache(path);
            var profileList = GetProfileList(path);

            if (profileList == null)
            {
                return Array.Empty<string>();
            }

            var profiles = profileList.GetProfiles();
            // The "_tmp" suffix check ignores case, so "Foo_TMP" is hidden as well.
            return profiles.Where(x => !x.EndsWith("_tmp", StringComparison.OrdinalIgnoreCase)).ToArray();
        }

        public string GetDefaultProfile(string codesysPath)
        {
            var profiles = GetProfiles(codesysPath);
            // An exact "CODESYS" name wins; otherwise the last listed profile is used. For
            // example, ["A", "B"] gives "B" and ["B", "CODESYS"] gives "CODESYS"; an empty list
            // gives null.
            return profiles.FirstOrDefault(x => x == "CODESYS") ?? profiles.LastOrDefault();
        }

        static void TryDeleteProfileCache(string path)
        {
            // Any failure, including a null or rootless path, is swallowed, so listing still goes
            // ahead with the cache left in place.
            try
            {
                var cachePath = Path.Combine(Path.GetDirectoryName(path), "Profiles", "profileCache.xml");
                if (File.Exists(cachePath))
                {
                    File.Delete(cachePath);
                }
            }
            catch (Exception)
            {
                // Do nothing if there is an exception, we just won't remove the cache
            }
        }

        ProfileList GetProfileList(string codesysPath)
        {
            try
            {
                // Any exception from reflection or from the ProfileList constructor becomes null,
                // which every caller checks.
                return CreateImplementationInternalInstance<ProfileList>(Path.GetDirectoryName(codesysPath), "Profiles");
            }
            catch (Exception)
            {
                return null;
            }
        }

        static T CreateImplementationInternalInstance<T>(params object[] args)
        {
            var type = typeof(T);
            // CreateInstance searches the type's own assembly and matches an instance constructor
            // that is not public, using the given arguments.
            return (T)type.Assembly.CreateInstance(type.FullName, false,
                BindingFlags.Instance | BindingFlags.NonPublic, null, args, null, null);
        }
    }
}
