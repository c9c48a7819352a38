/*
 * Backs the BCSTools external tool settings page. It loads the executable path and profile from
 * user settings and lets the view change them. Commit writes them back under the same keys that
 * BcsToolsStarter reads.
 */
using System.ComponentModel.Composition;
using System.Linq;
using MEFedMVVM.ViewModelLocator;

using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.BcsToolsDeviceTypePlugin.Profiles;
using TelriRa.Common.Mvvm;
using TelriRa.AutomationPortal.Api;

namespace TelriRa.BcsToolsDeviceTypePlugin.ViewModels
{
    [ExportViewModel("BcsToolsExternalToolSettingsViewModel")]
    class BcsToolsExternalToolSettingsViewModel : ViewModelBase, ICommittable
    {
        public const string ExportName = "BcsToolsExternalToolSettingsViewModel";

        private readonly IUserSettings _userSettings;
        private readonly IBcsToolsProfileService _bcsToolsProfileService;

        [ImportingConstructor]
        public BcsToolsExternalToolSettingsViewModel(IUserSettings userSettings, IBcsToolsProfileService bcsToolsProfileService)
        {
            _userSettings = userSettings;
            _bcsToolsProfileService = bcsToolsProfileService;
            // _path must be set before Profile, because Profiles lists the profiles for the
            // current BcsToolsPath.
            _path = _userSettings.GetPropertyOrDefault("BcsToolsPath", BcsToolsExternalTool.DefaultBcsToolsPath);
            Profile = _userSettings.GetPropertyOrDefault("BcsToolsProfile", Profiles.FirstOrDefault());
        }

        private string _path;
        public string BcsToolsPath {
            get => _path;
            set
            {
                if (_path != value)
                {
                    _path = value;
                    FirePropertyChanged( ()=> BcsToolsPath);
                    // Profiles and IsValid are computed from the path, so the view is told to
                    // refresh them as well.
                    FirePropertyChanged( ()=> Profiles);
                    FirePropertyChanged( ()=> IsValid);
                }
            }
        }

        /// <value>
        /// <c>true</c> if the BCSTools Installation actually contains BCSTools.exe, otherwise <c>false</c>
        /// </value>
        public bool IsValid => System.IO.File.Exists(BcsToolsPath);

        private string _profile;
        public string Profile
        {
            get => _profile; 
            set => _profile = value;
        }

        /// <summary>
        /// Asks the profile service again on every read, with no caching.
        /// </summary>
        public string[] Profiles => _bcsToolsProfileService.GetProfiles(BcsToolsPath);

        public void Commit()
        {
            _userSettings.SetProperty("BcsToolsPath", BcsToolsPath);

            // A null profile leaves any previously saved profile in place, whereas the path is
            // always saved.
            if (Profile != null)
            {
                _userSettings.SetProperty("BcsToolsProfile", Profile);
            }
        }
    }
}
