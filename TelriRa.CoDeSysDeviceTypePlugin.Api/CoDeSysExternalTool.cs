using System;
using System.IO;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.CoDeSysDeviceTypePlugin.Brand;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using Microsoft.Win32;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    /// <summary>
    /// Provides CODESYS external tool specific information for an external tool.
    /// </summary>
    public class CoDeSysExternalTool : StartableExternalTool
    {
        /// <summary>
        /// Set once by the static constructor and never null, because a fixed folder is used when
        /// the registry gives no path.
        /// </summary>
        private static readonly string _defaultCodesysPath;

        /// <summary>
        /// The name of the property that holds the CODESYS path
        /// </summary>
        public const string CoDeSysPathPropertyName = "CoDeSysPath";

        /// <summary>
        /// The name of the property that holds the CODESYS profile
        /// </summary>
        public const string ProfilePropertyName = "CODESYSProfile";

        /// <summary>
        /// The other names that callers use for the same two settings
        /// </summary>
        public const string CodesysPathKey = CoDeSysPathPropertyName, DefaultCodesysPathKey = CoDeSysPathPropertyName, DefaultProfileKey = ProfilePropertyName;

        private readonly ICoDeSysBuildable _codesysBuildable;
        private readonly IProjectPropertiesService _projectPropertiesService;
        private readonly IPluginService _pluginService;

        /// <summary>
        /// Default CODESYS path
        /// </summary>
        public static string DefaultCodesysPath => _defaultCodesysPath;

        /// <summary>
        /// Runs once per process, so a CODESYS installed or moved afterwards is not seen until
        /// restart.
        /// </summary>
        static CoDeSysExternalTool()
        {
            // Falls back to the x86 Program Files folder joined with "3S CODESYS" when the App
            // Paths key or its default value is missing.
            _defaultCodesysPath = GetCoDeSySDefaultPath() ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "3S CODESYS");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CoDeSysExternalTool"/> class.
        /// </summary>
        /// <param name="portalObject">The buildable object.</param>
        /// <param name="projectPropertiesService">The project properties service.</param>
        /// <param name="pluginService"> plugin Service implementation </param>
        /// <param name="coDeSysStartable"> coDeSysStartable instance </param>
        public CoDeSysExternalTool(IPortalObject portalObject
            , IProjectPropertiesService projectPropertiesService, IPluginService pluginService
            , ICoDeSysStartable coDeSysStartable) : base(coDeSysStartable)
        {
            // A direct cast: a portal object of another type throws InvalidCastException here,
            // while a null one leaves Buildable null.
            _codesysBuildable = (ICoDeSysBuildable)portalObject;
            _projectPropertiesService = projectPropertiesService ?? throw new ArgumentNullException(nameof(projectPropertiesService));
            // Not null-checked like the properties service; only Open uses it.
            _pluginService = pluginService;
            Name = PluginBrandTexts.CoDeSysProductName;
            IconImageSource = "pack://application:,,,/TelriRa.CoDeSysDeviceTypePlugin.Api;component/Brand/Images/CODESYS_logo_white.png";
        }

        /// <summary>
        /// Error message based on the external tool (CODESYS or ARGEE)
        /// </summary>
        protected override string ErrorMessage => PluginBrandTexts.CoDeSysOpenExternalToolExceptionMessage;

        /// <summary>
        /// Indicates whether the project has been created or not
        /// </summary>
        public override bool ProjectCreated => File.Exists(Path.Combine(_projectPropertiesService.ProjectPath, _codesysBuildable.FilePath));

        /// <summary>
        /// Indicates whether there is any need to use the CODESYS build step or not
        /// </summary>
        public override bool IsBuildRequired => _codesysBuildable.IsCodesysBuildRequired && !_codesysBuildable.IsLocked;

        /// <summary>
        /// The buildable object, null if there is no valid CODESYS buildable object
        /// </summary>
        public override IBuildable Buildable => _codesysBuildable;

        /// <summary>
        /// The type of the buildable object supported by this external tool
        /// </summary>
        public override Type SupportedBuildableType => typeof(ICoDeSysBuildable);

        /// <summary>
        /// Get the default CODESYS installation path from the registry
        /// </summary>
        /// <returns>Absolute path to the CODESYS installation. null if CODESYS path is not found</returns>
        private static string GetCoDeSySDefaultPath()
        {
            // OpenSubKey returns null for a missing key; disposing a null in a using block is
            // allowed.
            using (RegistryKey codesys = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\CODESYS.exe"))
            {
                // GetValue(null) reads the key's default value; the null-conditional makes a
                // missing key return null.
                return (string)codesys?.GetValue(null);
            }
        }

        /// <summary>
        /// Open the CODESYS with specified CODESYS path
        /// </summary>
        public override void Open()
        {
            // Built the same way as in ProjectCreated, so Open targets the file whose existence
            // that property reports.
            var projectAbsolutePath = Path.Combine(_projectPropertiesService.ProjectPath, _codesysBuildable.FilePath);

            // Obtained outside the try, so if this call throws there is no channel to dispose.
            var channel = _pluginService.GetPluginCommunicationChannelFromPath(projectAbsolutePath, true, true);

            try
            {
                channel.Service.OpenProject(CodeSysPluginHost.CodeSysInstance, projectAbsolutePath);

                // Required for CODESYS V3.5 SP16 PatchX as it does not brings the window to the front
                // But it is there for all versions
                channel.Service.BringApplicationToFront();
            }
            finally
            {
                // Runs even when OpenProject or BringApplicationToFront throws, so the channel is
                // always released once created.
                channel?.Dispose();
            }
        }
    }
}
