using System;
using System.IO;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.AutoStart;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.CommunicationChannel;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.IxDeviceTypePlugin.Brand;

namespace TelriRa.IxDeviceTypePlugin.Api
{
    /// <summary>
    /// Contains a collection of properties for IX's external tool object.
    /// </summary>
    public class IxExternalTool : StartableExternalTool
    {
        private readonly IIxBuildable buildable;
        private readonly IProjectPropertiesService projectPropertiesService;
        private readonly IUserSettings userSettings;
        private readonly IIxApiService ixApiService;

        /// <summary>
        /// The name of the user setting that holds the path to IX.
        /// </summary>
        public const string IxPathPropertyName = "IxDeveloperPath";

        /// <summary>
        /// The name of the user setting that tells whether IX is started automatically at startup.
        /// </summary>
        public const string StartIxAutomaticallyAtStartupPropertyName = "StartIxAutomaticallyAtStartup";

        /// <summary>
        /// The path of <see cref="IxDefaultPath"/>.
        /// </summary>
        private static readonly string ixDefaultPath;

        /// <summary>
        /// Initializes a static instance of the <see cref="IxExternalTool"/> class.
        /// </summary>
        static IxExternalTool()
        {
            // Computed once, when the type is first used. Environment changes after that are not
            // seen. A user setting still overrides it through IxPath.
            ixDefaultPath = GetIxDefaultPath();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IxExternalTool"/> class.
        /// </summary>
        /// <param name="buildable">A project's <see cref="IBuildable"/>.</param>
        /// <param name="projectPropertiesService">The properties service of a project.</param>
        /// <param name="userSettings">The <see cref="IUserSettings"/> of a project.</param>
        /// <param name="ixApiService">Our internal IxApiService</param>
        /// <param name="ixStartable">The <see cref="IStartable"/> for Ix starter.</param>
        public IxExternalTool(
            IIxBuildable buildable,
            IProjectPropertiesService projectPropertiesService,
            IUserSettings userSettings,
            IIxApiService ixApiService,
            IIxStartable ixStartable)
            : base(ixStartable)
        {
            // buildable, userSettings and ixApiService are stored without checks. The members that
            // use them need them to be non-null.
            this.buildable = buildable;

            // Checked after the base constructor has already run with ixStartable.
            if (projectPropertiesService == null)
            {
                throw new ArgumentNullException(nameof(projectPropertiesService));
            }

            this.projectPropertiesService = projectPropertiesService;
            this.Name = PluginBrandTexts.IxDeveloperProductName;
            this.IconImageSource = @"/IxDeviceTypePlugin.Api;component/Resources/IxIcon.svg";
            this.ixApiService = ixApiService;
            this.userSettings = userSettings;
        }

        /// <summary>
        /// Gets the default path to the IX executable, with the environment variable replaced.
        /// </summary>
        public static string IxDefaultPath
        {
            get { return ixDefaultPath; }
        }

        /// <summary>Returns the path to the IX executable, with the environment variable replaced.</summary>
        /// <returns>Path to the NE, with the environment variable replaced.</returns>
        private static string GetIxDefaultPath()
        {
            // ExpandEnvironmentVariables leaves an undefined variable in place as literal text, so
            // the returned path may not exist.
            return Environment.ExpandEnvironmentVariables(@"%ProgramFiles(x86)%\TelriRa\NeoIDE.exe");
        }

        /// <summary>
        /// Gets a value indicating whether the project is builded or not.
        /// </summary>
        /// <remarks>
        /// Checks if <see cref="buildable"/> has build the project or not.
        /// </remarks>
        public override bool ProjectCreated
        {
            // buildable.FilePath is relative to the project path. If FilePath is rooted,
            // Path.Combine returns it unchanged.
            get { return File.Exists(Path.Combine(this.projectPropertiesService.ProjectPath, this.buildable.FilePath)); }
        }

        /// <summary>
        /// Gets a value indicating whether this Ix project needs to be build
        /// before this external tool can be opened.
        /// </summary>
        /// <remarks>
        /// Checks if <see cref="buildable"/> need to build the project or not.
        /// </remarks>
        public override bool IsBuildRequired
        {
            get
            {
                // Build is only required if Ix says so AND the project is not locked
                return this.buildable.IsIxBuildRequired && !this.buildable.IsLocked;
            }
        }

        /// <inheritdoc/>
        public override IBuildable Buildable
        {
            get
            {
                return this.buildable;
            }
        }

        /// <summary>
        /// Sets the file path to the project.
        /// </summary>
        /// <value>The file path to the project.</value>
        public string ProjectPath
        {
            set
            {
                // Write-only. It forwards to the buildable, so ProjectCreated and Open use the new
                // path.
                this.buildable.FilePath = value;
            }
        }

        /// <summary>
        /// Gets the path of where this instance of IX is installed.
        /// </summary>
        public string IxPath
        {
            get
            {
                // The user setting wins. The default path is used only when the setting is absent.
                return this.userSettings.GetPropertyOrDefault(IxExternalTool.IxPathPropertyName, IxExternalTool.IxDefaultPath);
            }
        }

        /// <inheritdoc/>
        protected override string ErrorMessage
        {
            get
            {
                return PluginBrandTexts.IxOpenExternalToolExceptionMessage;
            }
        }

        /// <summary>
        /// Gets the type of <see cref="IBuildable"/> this external tool supports.
        /// </summary>
        /// <returns>
        /// Type of <see cref="IBuildable"/> that this external tool supports.
        /// </returns>
        public override Type SupportedBuildableType
        {
            get
            {
                return typeof(IIxBuildable);
            }
        }

        /// <inheritdoc/>
        public override void Open()
        {
            // Open/Create a project
            string projectFullPath = Path.Combine(this.projectPropertiesService.ProjectPath, this.buildable.FilePath);

            // An iX that already has this project open is used. Otherwise a running iX is reused
            // after saving its project, or iX is started.
            IIxApiCommunicationChannel channel = this.ixApiService.GetPluginCommunicationChannelFromPath(projectFullPath, reuseIx: true, saveIx: true);
            // Null means no channel could be obtained. This is reported as
            // OpenExternalToolException with the product name.
            if (channel == null)
                throw new OpenExternalToolException(ApiTexts.CouldNotOpen + " " + PluginBrandTexts.IxDeveloperProductName);

            // Open the project in question
            channel.Service.OpenProject(projectFullPath);
            // Runs after OpenProject, on the same channel, before the application is brought to
            // the front.
            channel.Service.SetSilentMode(true, true);
            channel.Service.BringApplicationToFront();
            // Each Open obtains its own channel and closes it here.
            channel.Close();
        }
    }
}
