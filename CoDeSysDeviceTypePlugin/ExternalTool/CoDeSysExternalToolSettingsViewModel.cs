/*
 * Holds the CoDeSys executable path and the chosen profile while the user edits the external tool
 * settings. Initial values are read from user settings, and Commit writes them back. The path is
 * read first because the default profile is computed from it. Profiles and IsValid are recomputed
 * from the path on every read, so the path setter raises notifications for both.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Profiles;
using TelriRa.Common.Mvvm;
using MEFedMVVM.ViewModelLocator;

namespace TelriRa.CoDeSysDeviceTypePlugin.ExternalTool
{
    [CLSCompliant(false)]
    [ExportViewModel("CoDeSysExternalToolSettingsViewModel")]
    public class CoDeSysExternalToolSettingsViewModel : ViewModelBase, ICommittable
    {
        private readonly IUserSettings m_UserSettings;
        private readonly ICoDeSysExternalToolSettingsProvider m_ExternalToolSettingsProvider;
        private readonly ICodesysProfileService m_CodesysProfileService;

        public const string ExportName = "CoDeSysExternalToolSettingsViewModel";

        #region ctors

        [ImportingConstructor]
        public CoDeSysExternalToolSettingsViewModel(IUserSettings userSettings,
                                                    ICoDeSysExternalToolSettingsProvider externalToolSettingsProvider,
                                                    ICodesysProfileService codesysProfileService)
        {
            if (userSettings == null)
                throw new ArgumentNullException("userSettings");

            m_UserSettings = userSettings;
            m_ExternalToolSettingsProvider = externalToolSettingsProvider;
            m_CodesysProfileService = codesysProfileService;

            // Falls back to DefaultCodesysPath when no value is stored under
            // DefaultCodesysPathKey.
            m_CoDeSysPath = m_UserSettings.GetPropertyOrDefault(CoDeSysExternalTool.DefaultCodesysPathKey, CoDeSysExternalTool.DefaultCodesysPath);

            // The default profile argument is evaluated before the call, so the profile service is
            // queried even when a stored profile exists.
            Profile = m_UserSettings.GetPropertyOrDefault(CoDeSysExternalTool.DefaultProfileKey, m_CodesysProfileService.GetDefaultProfile(m_CoDeSysPath));
        }

        #endregion

        #region Properties

        string m_CoDeSysPath;
        public string CoDeSysPath
        {
            get { return m_CoDeSysPath; }
            set
            {
                if (m_CoDeSysPath != value)
                {
                    m_CoDeSysPath = value;
                    FirePropertyChanged(() => CoDeSysPath);
                    FirePropertyChanged(() => Profiles);
                    FirePropertyChanged(() => IsValid);
                }
            }
        }

        public bool IsValid
        {
            // The file system is checked on every read, so the result can change even when the
            // path has not changed.
            get { return File.Exists(CoDeSysPath); }
        }

        public string Profile { get; set; }

        public string[] Profiles
        {
            // Asks the profile service again on each read; no list is cached.
            get { return m_CodesysProfileService.GetProfiles(CoDeSysPath); }
        }

        #endregion

        #region Methods

        public void Commit()
        {
            m_UserSettings.SetProperty(CoDeSysExternalTool.DefaultCodesysPathKey, CoDeSysPath);
            // The path is always written, but Profile is stored only when it is not null.
            if (Profile != null)
                m_UserSettings.SetProperty(CoDeSysExternalTool.DefaultProfileKey, Profile);
        }

        #endregion
    }
}
