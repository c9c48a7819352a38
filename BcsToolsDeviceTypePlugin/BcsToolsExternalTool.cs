/*
 * Wraps a buildable controller object as a startable external tool. A static constructor resolves
 * the default installation path once per process. It uses the default value of a machine-wide
 * registry key, or a folder under Program Files (x86) when the key or value is absent. The
 * tool-path user setting falls back to that default. Open joins the project path with the object's
 * relative file path and gets a plugin communication channel for that file. It then opens the
 * project in the host, brings the application to the front and disposes the channel.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.BcsToolsDeviceTypePlugin.Brand;
using System.IO;
using TelriRa.AutomationPortal.Api.Builder;
using System;
using TelriRa.CoDeSysPlugin.Contract;
using Microsoft.Win32;

namespace TelriRa.BcsToolsDeviceTypePlugin
{
    public class BcsToolsExternalTool : StartableExternalTool
    {
        private readonly IBcsToolsBuildable _bcsToolsBuildable;
        private readonly IProjectPropertiesService _projectPropertiesService;
        private readonly IUserSettings _userSettings;
        private readonly IBcsToolsPluginService _pluginService;

        private static string _defaultBcsToolsPath;
        public static string DefaultBcsToolsPath
        {
            get
            {
                return _defaultBcsToolsPath;
            }
            private set => _defaultBcsToolsPath = value;
        }

        static BcsToolsExternalTool()
        {
            var value = GetRegistryDefaultValueF();
            // Used when the registry key is missing or has no default value.
            value ??= Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86), "TelriRa");
            DefaultBcsToolsPath = value;
        }

        private static string GetRegistryDefaultValueF()
        {
            using var key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TelriRa\\BcsTools");
            if (key is null)
            {
                return null;
            }
            // A null name reads the key's unnamed default value. If that value is stored as a
            // non-string type, this cast throws.
            var value = (string)key.GetValue(null);
            return value;
        }

        public BcsToolsExternalTool(IPortalObject portalObject, IProjectPropertiesService projectPropertiesService, IUserSettings userSettings, IBcsToolsPluginService pluginService, IBCSToolsStartable bcsToolsStartable)
            : base(bcsToolsStartable)
        {
            // The cast throws if portalObject is not IBcsToolsBuildable. A null portalObject gives
            // a null field, and ProjectCreated, IsBuildRequired and Open then throw when they
            // dereference it.
            _bcsToolsBuildable = (IBcsToolsBuildable)portalObject;
            _projectPropertiesService = projectPropertiesService;
            _userSettings = userSettings;
            _pluginService = pluginService;

            Name = PluginBrandTexts.BcsProductName;
            IconImageSource = "Images/bcs_tools_logo_16x16.png";
        }

        public override Type SupportedBuildableType { get { return typeof(IBcsToolsBuildable); } }
        public override bool ProjectCreated => File.Exists(Path.Combine(_projectPropertiesService.ProjectPath, _bcsToolsBuildable.FilePath));

        /// <summary>
        /// A build is reported as needed only when the object asks for one and is not locked.
        /// </summary>
        public override bool IsBuildRequired => _bcsToolsBuildable.IsBuildRequired && !_bcsToolsBuildable.IsLocked;

        public override IBuildable Buildable => _bcsToolsBuildable;
        protected override string ErrorMessage => PluginBrandTexts.BcsOpenExternalToolExceptionMessage;

        #region UserSettings

        public const string BcsToolsPathPropertyName = "BcsToolsPath";
        public const string BcsToolsProfilePropertyName = "BCSToolsProfile";

        public string BcsToolsPath => _userSettings.GetPropertyOrDefault(BcsToolsPathPropertyName, DefaultBcsToolsPath);


        #endregion

        public override void Open()
        {
            var absolutePath = Path.Combine(_projectPropertiesService.ProjectPath, _bcsToolsBuildable.FilePath);
            // The using declaration disposes the channel when Open returns, including when
            // OpenProject or BringApplicationToFront throws.
            using var connection = _pluginService.GetPluginCommunicationChannelFromPath(absolutePath, true, true);
            connection.Service.OpenProject(CodeSysPluginHost.BcsTools, absolutePath);
            connection.Service.BringApplicationToFront();
        }
    }
}
