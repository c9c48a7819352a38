/*
 * Builds, deploys, saves, closes and cleans BCS Tools projects for device objects by driving an
 * external tool over a plugin communication channel. Each public operation runs its work inside
 * Task.Run and finds a project file by combining the project's root path with the buildable's
 * relative FilePath. Building checks the installed tool version, opens the project or creates it
 * from a device template, pushes libraries, variables and port IP addresses, then saves and
 * compiles. Deploying first builds any buildable whose IsBuildRequired is set, then sends it to a
 * target IP. Failures during a channel session are logged, the channel is aborted, and a
 * BuildPartException is thrown.
 */
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using Portal.Api.Contract;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.BcsToolsDeviceTypePlugin.Brand;
using TelriRa.BcsToolsDeviceTypePlugin.Texts;
using TelriRa.CoDeSysDeviceTypePlugin;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Api.Connections;
using TelriRa.CommonSystemServices.IO;
using TelriRa.CommonSystemServices.Registry;
using TelriRa.Common.Localization;
using TelriRa.Common.Messages;
using Cinch;
using TelriRa.CoDeSysPlugin.Contract;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using LogLevel = TelriRa.Common.Messages.LogLevel;

namespace TelriRa.BcsToolsDeviceTypePlugin
{
    /// <summary>
    /// Exported through MEF under the IBuilder contract; every operation except DeployAsync filters
    /// its input down to IBcsToolsBuildable before doing any work.
    /// </summary>
    [Export(typeof(IBuilder))]
    internal class BcsToolsProjectBuilder : CoDeSysProjectBuilderBase, IBuilder
    {
        #region Private Fields

        private readonly ILoggerFacade loggerFacade;
        /// <summary>
        /// Supplies ProjectPath, the root for every relative buildable FilePath, and the
        /// ObjectNamePrefix applied during a build.
        /// </summary>
        private readonly IProjectPropertiesService projectPropertiesService;
        /// <summary>
        /// Source of communication channels to the external tool, looked up by project file path.
        /// </summary>
        private readonly IBcsToolsPluginService bcsToolsPluginService;
        private readonly IFileService fileService;
        private readonly IDeviceResourceService deviceResourceService;
        private readonly IMessageService messageService;
        private readonly IUserSettings userSettings;
        private readonly IInstalledSoftwareService installedSoftwareService;
        private readonly IMessageBoxService messageBoxService;
        /// <summary>
        /// Asks whether to deploy with online changing, and may return a stored answer without
        /// prompting.
        /// </summary>
        private readonly IRememberChoiceMessageBoxService rememberChoiceMessageBoxService;

        #endregion Private Fields


        #region Constructors

        /// <summary>
        /// MEF calls this constructor; solutionsService, protocolNegotiator, solutionBuilder,
        /// connectionInfoProvider and repository go only to the base class, while messageService is
        /// both passed to the base and kept here.
        /// </summary>
        [ImportingConstructor]
        public BcsToolsProjectBuilder(
            ILoggerFacade loggerFacade,
            IProjectPropertiesService projectPropertiesService,
            IBcsToolsPluginService bcsToolsPluginService,
            IRepository<IPortalObject> repository,
            ISolutionsService solutionsService,
            IFileService fileService,
            IProtocolNegotiator protocolNegotiator,
            IDeviceResourceService deviceResourceService,
            IMessageService messageService,
            ISolutionBuilder solutionBuilder,
            IUserSettings userSettings,
            IInstalledSoftwareService installedSoftwareService,
            IMessageBoxService messageBoxService,
            [ImportMany] IEnumerable<IConnectionDtoProvider> connectionInfoProvider,
            IRememberChoiceMessageBoxService rememberChoiceMessageBoxService)
            : base(solutionsService, protocolNegotiator, messageService, solutionBuilder, connectionInfoProvider, repository)
        {
            this.loggerFacade = loggerFacade;
            this.messageService = messageService;
            this.projectPropertiesService = projectPropertiesService;
            this.deviceResourceService = deviceResourceService;
            this.rememberChoiceMessageBoxService = rememberChoiceMessageBoxService;
            this.messageBoxService = messageBoxService;
            this.installedSoftwareService = installedSoftwareService;
            this.fileService = fileService;
            this.bcsToolsPluginService =  bcsToolsPluginService;
            this.userSettings  = userSettings;
        }

        #endregion Constructors


        #region Public Properties

        public Type SupportedBuildableType => typeof(IBcsToolsBuildable);

        public string BrandedName => PluginBrandTexts.BcsProductName;

        #endregion Public Properties


        #region Public Methods

        /// <summary>
        /// Returns without touching the device or the solution.
        /// </summary>
        public void DeleteSharedObjects(IDevicePortalObject devicePortalObject, SolutionPortalObject solutionObject)
        {
        }

        private void SaveAndCloseOpenProjects(IEnumerable<IBuildable> buildables)
        {
            // Uses the open-only channel lookup, so only projects already loaded in a running tool
            // instance are touched, and the null-conditional calls skip any buildable without such
            // a channel. Saving comes before closing so unsaved edits in the tool reach the file
            // first.
            foreach (var buildable in buildables.OfType<IBcsToolsBuildable>())
            {
                var iecObjectsContainerChannel = bcsToolsPluginService.GetOpenPluginCommunicationChannelFromPath(
                    Path.Combine(this.projectPropertiesService.ProjectPath, buildable.FilePath));

                iecObjectsContainerChannel?.Service.SaveProject();
                iecObjectsContainerChannel?.Service.CloseProject();
            }
        }

        private void SaveProjects(IEnumerable<IBuildable> buildables)
        {
            foreach (var buildable in buildables.OfType<IBcsToolsBuildable>())
            {
                var iecObjectsContainerChannel = bcsToolsPluginService.GetPluginCommunicationChannelFromPath(
                    Path.Combine(this.projectPropertiesService.ProjectPath, buildable.FilePath), true, false);
                // A missing channel skips this buildable instead of stopping the save for the
                // remaining ones.
                if (iecObjectsContainerChannel is null)
                {
                    continue;
                }

                iecObjectsContainerChannel.Service.SaveProject();
            }
        }

        private void CloseProjectsAndDeleteFolders(IEnumerable<IBuildable> buildables)
        {
            foreach (var buildable in buildables.OfType<IBcsToolsBuildable>())
            {
                var iecObjectsContainerChannel = bcsToolsPluginService.GetPluginCommunicationChannelFromPath(
                    Path.Combine(this.projectPropertiesService.ProjectPath, buildable.FilePath), true, false);

                // The project is closed first so the tool is not left with an open project whose
                // folder is then removed.
                iecObjectsContainerChannel?.Service.CloseProject();

                // The entire folder holding the project file is deleted recursively; for example,
                // ProjectPath "Work" and FilePath "Bcs/Main.project" delete "Work/Bcs" with
                // everything in it. A folder that does not exist means there is nothing to clean.
                var codesysAutomationSettingsProjectPath = Path.GetDirectoryName(Path.Combine(this.projectPropertiesService.ProjectPath, buildable.FilePath));
                if (!Directory.Exists(codesysAutomationSettingsProjectPath))
                {
                    continue;
                }

                Directory.Delete(codesysAutomationSettingsProjectPath, true);
            }
        }

        /// <summary>
        /// Build the part asynchronously.
        /// </summary>
        public Task BuildAsync(IEnumerable<IBuildable> buildables)
        {
            return Task.Run(() =>
            {
                // GetSystems is lazy, so this check and the loop below each run the filter again.
                // With no BCS buildables the task completes without work. Otherwise each one is
                // built in order, and the first BuildPartException stops the rest and faults the
                // task.
                var isAnyBuildableToBuild =
                    GetSystems(buildables)
                        .Any();
                if (!isAnyBuildableToBuild)
                {
                    return;
                }

                using (var enumerator = GetSystems(buildables).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var system = enumerator.Current;

                        BuildBcsTools(system);
                    }
                }
            });
        }

        public Task DeployAsync(string ipAddress, IEnumerable<IBuildable> buildables)
        {
            return Task.Run(() =>
            {
                // Every buildable is passed through, not only BCS ones: BuildBcsTools ignores
                // other types, and DeployBcsTools returns silently for non-devices but logs an
                // error for devices of another kind. Because a successful build clears
                // IsBuildRequired, a part is rebuilt here only when it has changed since its last
                // build.
                foreach (var buildable in buildables)
                {
                    if (buildable.IsBuildRequired)
                    {
                        this.BuildBcsTools(buildable);
                    }

                    DeployBcsTools(buildable, ipAddress);
                }
            });
        }


        private void DeployBcsTools(IBuildable buildable, string ipAddress)
        {
            var buildableModule = buildable as IDevicePortalObject;
            if (buildableModule == null)
            {
                return;
            }

            // With no caller-supplied address, the address is chosen by GetActiveVncIpAddress from
            // the device's Ethernet port addresses. If that is also empty, a plain Exception is
            // thrown outside the try block, so it is not wrapped in BuildPartException.
            if (string.IsNullOrEmpty(ipAddress))
            {
                ipAddress = EthernetPortStatusChecker.GetActiveVncIpAddress(buildableModule.EthernetPorts.Select(x => x.IPAddress));
            }

            if (string.IsNullOrEmpty(ipAddress))
            {
                throw new Exception(PluginTexts.DeployImpossibleInvalidPortAddress);
            }


            if (!(buildable is IBcsToolsBuildable bcsToolsSettingsObject))
            {
                this.messageService.AddMessage(PluginTexts.DeployUnknownBuildable, LogLevel.Error);
                return;
            }

            var projectPath = Path.Combine(this.projectPropertiesService.ProjectPath, bcsToolsSettingsObject.FilePath);        

            // The answer is nullable, and the next line treats null as false, so online changing
            // is used only on an explicit yes.
            var useOnlineChanging = this.rememberChoiceMessageBoxService.ShowYesNoOrGetStoredChoice(
                PluginTexts.BuildSolutionBeforeDeployment,
                PluginTexts.Title_UseOnlineChanging,
                PluginTexts.Message_LoginUseOnlineChangingOfffline);

            var useOnlineChangingValue = useOnlineChanging.HasValue && useOnlineChanging.Value;

            // The channel is disposed when the block ends; the catch blocks abort it first.
            using (var channel = this.GetSafePluginCommunicationChannel(projectPath))
            {
                try
                {
                    this.loggerFacade.TimeAction(() =>
                    {
                        // The project is reopened only when the tool's current path differs from
                        // projectPath by plain string comparison, so an already loaded project is
                        // deployed without reloading it; a path that differs only in casing or
                        // separators still counts as different.
                        var openProject = channel.Service.GetProjectPath() != projectPath;
                        if (openProject)
                        {
                            channel.Service.OpenProject(CodeSysPluginHost.BcsAutomationSettings, projectPath);
                        }

                        this.messageService.AddMessage(PluginTexts.DeployRecompiledNotification, PluginTexts.DeployMessageSource, LogLevel.Info);
                        channel.Service.DeployProject(ipAddress, useOnlineChangingValue);
                    });
                }
                catch (EndpointNotFoundException ex)
                {
                    // An unreachable service endpoint is reported with the build-failure text
                    // naming the product, whereas every other error below uses the deploy-failure
                    // text with the exception message. In both cases only the message reaches
                    // BuildPartException; the original exception goes to the logger.
                    var message = string.Format(PluginTexts.BuildFail, PluginBrandTexts.BcsProductName);
                    this.loggerFacade.Error(message, ex, PluginTexts.BuildPluginTitle, UiTexts.StopPerforming);
                    channel.Abort();

                    throw new BuildPartException(message);
                }
                catch (Exception ex)
                {
                    var message = string.Format(PluginTexts.DeployFail, ex.Message);
                    this.loggerFacade.Error(message, ex, PluginTexts.BuildPluginTitle, UiTexts.StopPerforming);
                    channel.Abort();

                    throw new BuildPartException(message);
                }
            }
        }

        /// <summary>
        /// Retrieve a module part from the target system.
        /// </summary>
        /// <param name="buildables">Part to retrieve.</param>
        /// <param name="ipAddress">Ip address to retrieve the module from.</param>
        public Task RetrieveAsync(string ipAddress, IEnumerable<IBuildable> buildables)
        {
            // Returns an already completed Task<bool> holding false, so awaiting it finishes at
            // once without contacting the target.
            return Task.FromResult(false);
        }

        #endregion Public Methods


        #region Private Methods

        private IEnumerable<IBuildable> GetSystems(IEnumerable<IBuildable> buildables)
        {
            // Lazy filter; the identity Select leaves each element unchanged as an IBuildable, and
            // every enumeration runs the type test again.
            return buildables.Where(buildable => buildable is IBcsToolsBuildable)
                             .Select(buildable => buildable);
        }

        private void BuildBcsTools(IBuildable buildable)
        {
            IDevicePortalObject portalObject = null;
            List<Variable> variables = null;
            EthernetPort[] ports = null;
            var portIndex = 0;
            EthernetPort port;


            var bcsToolsObject = buildable as IBcsToolsBuildable;
            if (bcsToolsObject is null)
            {
                return;
            }

            // The version is checked before any channel is opened. This runs on a pool thread, so
            // the error box is queued to the UI dispatcher with BeginInvoke and the throw does not
            // wait for it. The exception is raised outside the try block, so the catch below does
            // not log it.
            if (!CheckBcsToolsVersion(bcsToolsObject))
            {
                Application.Current.Dispatcher.BeginInvoke((System.Action)(() =>
                                               this.messageBoxService.ShowError(string.Format(PluginTexts.BcsToolsDifferentVersion, ((IBcsToolsDevice)bcsToolsObject.Device).BcsToolsMinimumVersion))));

                throw new BuildPartException(string.Format(PluginTexts.BcsToolsDifferentVersion, ((IBcsToolsDevice)bcsToolsObject.Device).BcsToolsMinimumVersion));
            }

            var projectPath = Path.Combine(this.projectPropertiesService.ProjectPath, bcsToolsObject.FilePath);

            using (var channel = this.GetSafePluginCommunicationChannel(projectPath))
            {
                // A using block accepts a null resource, so this check inside it ends the build
                // before any project work when no channel could be obtained.
                if (channel is null)
                {
                    throw new BuildPartException(PluginTexts.BuildFailNoCommunicationChannel);
                }

                try
                {
                    // A new project is opened from the template resolved against the device's
                    // resources and then saved under projectPath, so later saves write the project
                    // file and not the template. An existing project is opened in place.
                    if (this.fileService.Exists(projectPath) == false)
                    {
                        var bcsToolsTemplatePath = this.deviceResourceService.GetAbsoluteResourcePath(bcsToolsObject.ProjectTemplatePath, ((IPortalObject)buildable).Device);
                        channel.Service.OpenProject(CodeSysPluginHost.BcsAutomationSettings, bcsToolsTemplatePath);
                        // Save the solution as new cds file name and location.
                        channel.Service.SaveProjectAs(projectPath);
                    }
                    else
                    {
                        // Open the project file.
                        channel.Service.OpenProject(CodeSysPluginHost.BcsAutomationSettings, projectPath);
                    }

                    // Libraries are added only after a project is open, because they are installed
                    // into that open project.
                    InstallBcsToolsLibraries(bcsToolsObject.Device as IBcsToolsDevice, channel);

                    channel.Service.SetNamingPrefix(this.projectPropertiesService.ObjectNamePrefix);

                    portalObject = (IDevicePortalObject)buildable;

                    SolutionBuilder.SetSolutionData(this, portalObject, PluginBrandTexts.BcsProductName);

                    // The device's variables are materialized into a list and declared through
                    // DeclareVariablesInGVL.
                    variables = this.GetVariables(portalObject as IHasVariables).ToList();
                    channel.Service.DeclareVariablesInGVL(variables);

                    ports = portalObject.EthernetPorts;

                    // Read ip addresses from device tool objects.
                    for (portIndex = 0; portIndex < ports.Length; ++portIndex)
                    {
                        port = ports[portIndex];
                        // Ports are applied in array order. IPAddress.Parse throws a
                        // FormatException for an empty or malformed address, which the catch below
                        // turns into a BuildPartException.
                        channel.Service.SetNextoIpAddress(port.PortName, IPAddress.Parse(port.IPAddress));
                    }

                    // The project is saved before compiling, so template, libraries, variables and
                    // addresses are written even if BuildProject then throws.
                    channel.Service.SaveProject();

                    channel.Service.BuildProject(CodeSysPluginHost.BcsAutomationSettings);

                    // Cleared only after the build returns normally; any exception leaves the flag
                    // set, so the next deploy builds again.
                    buildable.IsBuildRequired = false;
                }
                catch (Exception ex)
                {
                    // Every failure inside the session is logged under the product name, the
                    // channel is aborted, and the original exception is kept as the inner
                    // exception.
                    var message = string.Format(PluginTexts.BuildFail, PluginBrandTexts.BcsProductName);

                    this.loggerFacade.Error(message, ex, PluginTexts.BuildPluginTitle, UiTexts.StopPerforming);
                    channel.Abort();

                    throw new BuildPartException(message, ex);
                }
            }
        }

        /// <summary>
        /// Returns true when the device sets no minimum version or its minimum cannot be parsed.
        /// Returns false only when the parsed minimum is higher than the installed tool's file
        /// version.
        /// </summary>
        private bool CheckBcsToolsVersion(IBcsToolsBuildable buildable)
        {
            if (string.IsNullOrEmpty(((IBcsToolsDevice)buildable.Device).BcsToolsMinimumVersion))
            {
                return true;
            }

            // The tool path comes from user settings, falling back to a default. A missing file
            // throws ExternalToolNotFoundException instead of returning false, and that exception
            // reaches the caller unwrapped.
            var bcsToolsPath = this.userSettings.GetPropertyOrDefault(PluginTexts.BcsToolsInstallationPath, BcsToolsExternalTool.DefaultBcsToolsPath);

            if (!File.Exists(bcsToolsPath))
            {
                throw new ExternalToolNotFoundException(string.Format(ApiTexts.MissingExternalTool, BrandedName));
            }

            var currentVersion = installedSoftwareService.GetFileVersion(bcsToolsPath);

            if (Version.TryParse(((IBcsToolsDevice)buildable.Device).BcsToolsMinimumVersion, out var moduleVersion)
                && moduleVersion > currentVersion)
            {
                return false;
            }

            return true;
        }

        private static void InstallBcsToolsLibraries(IBcsToolsDevice device, IPluginCommunicationChannel channel)
        {
            // Each library file is installed and added in the order the device lists them; the
            // first failure stops the rest.
            foreach (var file in device.AbsoluteCodesysLibraryFiles)
            {
                channel.Service.InstallAndAddLibrary(file.Path);
            }
        }

        /// <summary>
        /// Gets the safe plugin communication channel.
        /// Opens newly started BCS Tools instance
        /// </summary>
        /// <param name="bcsToolsProjectPath">Path of the bcs tools session project.</param>
        private IPluginCommunicationChannel GetSafePluginCommunicationChannel(string bcsToolsProjectPath)
        {
            return this.bcsToolsPluginService.GetPluginCommunicationChannelFromPath(bcsToolsProjectPath, true, true);
        }

        public Task RefreshAsync(IEnumerable<IBuildable> buildables)
        {
            // Walks the same filtered sequence as BuildAsync, but RefreshBcsTools has an empty
            // body, so the task completes without changing anything.
            return Task.Run(() =>
            {
                if (!GetSystems(buildables).Any())
                {
                    return;
                }

                using (var enumerator = GetSystems(buildables).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var system = enumerator.Current;

                        RefreshBcsTools(system);
                    }
                }
            });
        }

        private void RefreshBcsTools(IBuildable buildable)
        {
        }

        Task IBuilder.Clean(IEnumerable<IBuildable> buildables)
        {
            // Clean, CloseOpenProject and Save each run their helper on a pool thread; an
            // exception such as one from Directory.Delete surfaces as a faulted task.
            return Task.Run(() => this.CloseProjectsAndDeleteFolders(buildables));
        }

        Task IBuilder.CloseOpenProject(IEnumerable<IBuildable> buildables)
        {
            return Task.Run(() => this.SaveAndCloseOpenProjects(buildables));
        }

        Task IBuilder.Save(IEnumerable<IBuildable> buildables)
        {
            return Task.Run(() => this.SaveProjects(buildables));
        }
        #endregion Private Methods

    }
}
