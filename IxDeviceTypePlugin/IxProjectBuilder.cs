/*
 * Builds, deploys, retrieves, saves, cleans and closes Ix projects for portal devices by driving
 * an external editor through communication channels from the Ix API service. Each IBuilder entry
 * point runs on a thread-pool task and handles its buildables one at a time, ignoring any that are
 * not IIxBuildable. Most per-buildable work goes through ExecuteWithChannel, which gets a channel,
 * times the action, closes the channel, and turns pipe-not-found and timeout errors into
 * BuildPartException. A build turns the device's connection objects into controller DTOs, then
 * creates or opens the project. It applies controllers, names, scripts, tags, VNC, web server and
 * serial settings, then saves, compiles and stores a hash of the project file. Deploy and retrieve
 * start a transfer and then block on a shared semaphore, which the TransferCompleted handler
 * releases after storing the result.
 */
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.CommunicationChannel;
using TelriRa.AutomationPortal.Api.Composition;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.Brand;
using TelriRa.Common.Messages;
using TelriRa.CommonSystemServices;
using TelriRa.CommonSystemServices.IO;
using TelriRa.CommonSystemServices.Registry;
using TelriRa.IxDeviceTypePlugin.Api;
using TelriRa.IxDeviceTypePlugin.Api.Texts;
using TelriRa.IxDeviceTypePlugin.Api.Vnc;
using TelriRa.IxDeviceTypePlugin.Api.WebServer;
using TelriRa.IxDeviceTypePlugin.Brand;
using TelriRa.IxDeviceTypePlugin.Script;
using TelriRa.IxDeviceTypePlugin.Tags.Private;
using Cinch;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Data;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Controller.DriverSettings;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Services;
using Portal.Api.Contract;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace TelriRa.IxDeviceTypePlugin
{
    /// <summary>
    /// Exported through MEF as an IBuilder. SupportedBuildableType tells callers which buildables
    /// it handles, but every method still checks the type of each buildable itself.
    /// </summary>
    [Export(typeof(IBuilder))]
    internal class IxProjectBuilder : IBuilder
    {
        #region Dependencies

        readonly IRepository<IPortalObject> m_repository;
        readonly IProjectPropertiesService m_projectPropertiesService;
        readonly ILoggerFacade m_loggerFacade;
        readonly IFileService m_fileService;
        readonly IProtocolNegotiator m_protocolNegotiator;
        readonly IIxApiService m_apiService;
        readonly IIxNameService m_ixNameService;
        readonly IMessageBoxService m_messageBoxService;
        readonly IMessageService m_messageService;
        readonly ISolutionsService m_solutionsService;
        readonly IIOService m_ioService;
        readonly ISolutionBuilder m_solutionBuilder;
        readonly IInstalledSoftwareService m_installedSoftwareService;
        readonly IIxExternalToolProvider m_externalToolProvider;
        readonly INeoVariableAdapter m_neoVarAdapter;
        readonly IxScriptObjectProvider m_scriptObjectProvider;
        /// <summary>
        /// Soft-control connection providers keyed by the type each one returns from
        /// GetSupportedType. A lookup that returns null means the buildable type has no
        /// soft-control connection.
        /// </summary>
        readonly TypeBasedProviders<ISoftControlConnection> m_softControlConnections;

        #endregion Dependencies

        #region Private fields

        /// <summary>
        /// Starts at count 0 with a maximum of 1, so Wait blocks until Deploy_Completed releases
        /// it. Deploy and Retrieve both wait on this same semaphore.
        /// </summary>
        readonly SemaphoreSlim m_deployComplete = new SemaphoreSlim(0, 1);
        /// <summary>
        /// Internal, static and writable, so a change affects every instance. Deploy and retrieve
        /// each wait up to this long, 10 minutes by default, for the transfer-completed event.
        /// </summary>
        internal static TimeSpan s_transferTimeout = TimeSpan.FromMinutes(10);
        const string m_hmiEditorNamePrefix = "Arti";

        /// <summary>
        /// Set by Deploy_Completed before it releases the semaphore. Callers read Success only
        /// after Wait returned true, because the || in their checks short-circuits.
        /// </summary>
        private DeployResult m_lastDeployResult;

        #endregion Private fields

        /// <summary>
        /// MEF supplies every dependency, including all exported ISoftControlConnection parts
        /// through ImportMany.
        /// </summary>
        [ImportingConstructor]
        public IxProjectBuilder(IRepository<IPortalObject> repository,
            IProjectPropertiesService projectPropertiesService,
            ILoggerFacade loggerFacade,
            IFileService fileService,
            IProtocolNegotiator protocolNegotiator,
            IIxApiService apiService,
            IIxNameService ixNameService,
            IMessageBoxService messageBoxService,
            IMessageService messageService,
            [ImportMany]IEnumerable<ISoftControlConnection> softControlConnections,
            ISolutionsService solutionsService,
            IIOService ioService,
            ISolutionBuilder solutionBuilder,
            IInstalledSoftwareService installedSoftwareService,
            IIxExternalToolProvider externalToolProvider,
            INeoVariableAdapter neoVarAdapter,
            IxScriptObjectProvider scriptObjectProvider)
        {
            m_repository = repository;
            m_projectPropertiesService = projectPropertiesService;
            m_loggerFacade = loggerFacade;
            m_fileService = fileService;
            m_protocolNegotiator = protocolNegotiator;
            m_apiService = apiService;
            m_ixNameService = ixNameService;
            m_messageBoxService = messageBoxService;
            m_messageService = messageService;
            m_solutionsService = solutionsService;
            m_ioService = ioService;
            m_solutionBuilder = solutionBuilder;
            m_installedSoftwareService = installedSoftwareService;
            m_externalToolProvider = externalToolProvider;
            m_neoVarAdapter = neoVarAdapter;
            m_scriptObjectProvider = scriptObjectProvider;

            // From here on, every TransferCompleted raised by the API service reaches this
            // builder. This is how deploy and retrieve learn whether their transfer succeeded.
            m_apiService.TransferCompleted += Deploy_Completed;
            // Builds the type-keyed lookup that Build and GetDefaultControllerSettings use to
            // detect soft-control devices.
            m_softControlConnections = new TypeBasedProviders<ISoftControlConnection>(softControlConnections, (softconn => { return softconn.GetSupportedType(); }));
        }

        #region IBuilder Interface

        public Type SupportedBuildableType => typeof(IIxBuildable);

        public string BrandedName => PluginBrandTexts.IxDeveloperName;

        /// <summary>
        /// Intentionally empty; this builder keeps no shared solution objects to delete.
        /// </summary>
        public void DeleteSharedObjects(IDevicePortalObject devicePortalObject, SolutionPortalObject solutionObject) { }

        /// <summary>
        /// Calls Build with saveProject false, so CloseProject is skipped and the project stays
        /// open in the editor after compiling. Buildables run in sequence, and an exception from
        /// one stops the rest and faults the returned task.
        /// </summary>
        Task IBuilder.BuildAsync(IEnumerable<IBuildable> buildables)
        {
            return Task.Run(() =>
            {
                foreach (IBuildable buildable in buildables)
                {
                    Build(buildable, false);
                }
            });
        }

        /// <summary>
        /// Deploys run one after another. They share one semaphore and one result field, and each
        /// may block for up to s_transferTimeout.
        /// </summary>
        Task IBuilder.DeployAsync(string ipAddress, IEnumerable<IBuildable> buildables)
        {
            return Task.Run(() =>
            {
                foreach (IBuildable buildable in buildables)
                {
                    Deploy(ipAddress, buildable);
                }
            });
        }

        /// <summary>
        /// Retrievals run in sequence for the same reason as deploys: they share the semaphore and
        /// result field.
        /// </summary>
        Task IBuilder.RetrieveAsync(string ipAddress, IEnumerable<IBuildable> buildables)
        {
            return Task.Run(() =>
            {
                foreach (IBuildable buildable in buildables)
                {
                    Retrieve(ipAddress, buildable);
                }
            });
        }

        Task IBuilder.CloseOpenProject(IEnumerable<IBuildable> buildables)
        {
            return Task.Run(() => CloseOpenProject(buildables));
        }

        Task IBuilder.Clean(IEnumerable<IBuildable> buildables)
        {
            return Task.Run(() => Clean(buildables));
        }

        Task IBuilder.Save(IEnumerable<IBuildable> buildables)
        {
            return Task.Run(() => Save(buildables));
        }

        /// <summary>
        /// No-op that completes at once; there is nothing to refresh for Ix buildables.
        /// </summary>
        public Task RefreshAsync(IEnumerable<IBuildable> buildables)
        {
            return Task.CompletedTask;
        }

        #endregion IBuilder Interface

        #region Project Functions

        /// <summary>
        /// Uses only a channel that is already open for the project; buildables without one are
        /// skipped. Save is called before CloseProject so pending edits are written.
        /// </summary>
        private void CloseOpenProject(IEnumerable<IBuildable> buildables)
        {
            foreach (var buildable in buildables.OfType<IIxBuildable>())
            {
                // FilePath is relative to the portal project path. Path.Combine returns FilePath
                // unchanged if it is rooted.
                var channel = m_apiService.GetOpenIxCommunicationChannelFromPath(Path.Combine(m_projectPropertiesService.ProjectPath, buildable.FilePath));

                if (channel != null)
                {
                    channel.Service.Save();
                    channel.Service.CloseProject();
                }
            }
        }

        /// <summary>
        /// Saves through a channel from the same lookup and flags as Clean; a null channel means
        /// there is nothing to save for that buildable.
        /// </summary>
        private void Save(IEnumerable<IBuildable> buildables)
        {
            foreach (var buildable in buildables.OfType<IIxBuildable>())
            {
                var channel = m_apiService.GetPluginCommunicationChannelFromPath(Path.Combine(m_projectPropertiesService.ProjectPath, buildable.FilePath), true, false);

                if (channel == null)
                {
                    continue;
                }

                channel.Service.Save();
            }
        }

        /// <summary>
        /// Closes any open project first, then deletes the whole directory that holds the project
        /// file. A missing directory is skipped.
        /// </summary>
        private void Clean(IEnumerable<IBuildable> buildables)
        {
            foreach (var buildable in buildables.OfType<IIxBuildable>())
            {
                var channel = m_apiService.GetPluginCommunicationChannelFromPath(Path.Combine(m_projectPropertiesService.ProjectPath, buildable.FilePath), true, false);

                //Close any open project
                if (channel != null)
                {
                    channel.Service.CloseProject();
                }

                var directoryPath = Path.GetDirectoryName(Path.Combine(m_projectPropertiesService.ProjectPath, buildable.FilePath));

                if (!Directory.Exists(directoryPath))
                {
                    continue;
                }

                // The recursive delete removes everything next to the project file, including
                // build output. For example, a project at P\Dev\Dev.x removes P\Dev entirely.
                Directory.Delete(directoryPath, true);
            }
        }

        /// <summary>
        /// All connection objects in the repository. Build filters them to the ones attached to the
        /// buildable's Id.
        /// </summary>
        private IEnumerable<ConnectionObject> soloConnections => m_repository.GetOfType<ConnectionObject>();

        /// <summary>
        /// Skips buildables that are not Ix or are not flagged as needing a build, checks the
        /// editor version, then collects connections, logs, checks the hash and runs BuildProject
        /// on a channel. When saveProject is true the project is closed after compiling.
        /// </summary>
        private void Build(IBuildable buildable, bool saveProject = true)
        {
            // If the buildable is not an IxBuildable (Hint see SupportedBuildableType) do not build it
            if (!(buildable is IIxBuildable ixBuildable))
            {
                return;
            }

            // The flag is cleared only after a successful compile, so a failed build is retried
            // next time.
            if (ixBuildable.IsIxBuildRequired == false)
            {
                return;
            }

            // The error dialog is queued on the UI dispatcher with BeginInvoke so this worker
            // thread does not block. The same message is then thrown to stop this buildable and
            // fault the build task.
            if (!CheckDeviceSoftwareVersion(ixBuildable))
            {
                var versionErrorMessage = string.Format(PluginTexts.IxNeedsLaterVersion, ixBuildable.Device.IxMinimumVersion);

                void showError()
                {
                    Application.Current.Dispatcher.BeginInvoke(new System.Action(() => m_messageBoxService.ShowError(versionErrorMessage)));
                }
                showError();

                throw new BuildPartException(versionErrorMessage);
            }

            // Keeps only connections where the buildable's Id is one of the two ends.
            var connectionObjects = soloConnections.Where(conn => conn.IsConnected(ixBuildable.Id)).ToArray();

            // Get the provider for the communication connection.
            var hmiConnection = m_softControlConnections.Provide(ixBuildable.GetType(), false);
            // For soft-control devices, the provider replaces the connection list with whatever
            // GetHmiConnections returns for it.
            if (hmiConnection != null)
            {
                connectionObjects = hmiConnection.GetHmiConnections(connectionObjects).ToArray();
            }

            // The HMI suffix is appended only when at least one connection remains.
            m_loggerFacade.Info(string.Format(Texts.CompilingProjectFormat, ixBuildable.Id, connectionObjects.Any() ? Texts.CompilingHmi : string.Empty), nameof(IxDeviceTypePlugin), GetType().Name);

            m_messageService.AddMessage(PluginTexts.BuildingMessageHeader, string.Format(PluginTexts.BuilingProcessFormat, ixBuildable.Device.Name, connectionObjects.Any() ? Texts.CompilingHmi : string.Empty), LogLevel.Information);

            // Example: ProjectPath C:\P and FilePath Dev\Dev.x give project file C:\P\Dev\Dev.x,
            // project directory C:\P\Dev, solution directory C:\P and project name Dev.
            var projectFilePath = Path.Combine(m_projectPropertiesService.ProjectPath, ixBuildable.FilePath);
            var projectDirectoryPath = Path.GetDirectoryName(projectFilePath);
            var solutionDirectoryPath = Path.GetDirectoryName(projectDirectoryPath);
            var projectName = Path.GetFileNameWithoutExtension(projectFilePath);

            // Compares only when a hash was stored by an earlier build. An empty current hash,
            // meaning the file is missing, gives no warning. A mismatch means the file changed
            // outside a build; it only warns, and the build continues.
            if (!string.IsNullOrEmpty(ixBuildable.ProjectFileHash))
            {
                var currentHash = ComputeProjectHash(projectFilePath);

                if (currentHash != ixBuildable.ProjectFileHash && !string.IsNullOrEmpty(currentHash))
                {
                    m_messageService.AddMessage(Texts.DebugMessageHeader, string.Format(BuildTexts.ProjectDirectoryMismatchForBuildable, ((IPortalObject)ixBuildable).Name), LogLevel.Warning);
                }
            }

            // Local function that captures the paths and connections computed above. Silent mode
            // is turned off for the build and restored in the finally block even when a step
            // throws.
            void BuildProject(IIxApiCommunicationChannel channel)
            {
                channel.Service.SetSilentMode(false, true);

                try
                {
                    // Uses the project's object name prefix for project creation and controller
                    // setup. AddTags later sets it to an empty string, so steps after that run
                    // without a prefix.
                    channel.Service.SetNamingPrefix(m_projectPropertiesService.ObjectNamePrefix);

                    // Materialised once because the same list feeds the station warning, project
                    // creation or SetControllers, and GetIxVariables. Building it can also write
                    // driver names into connection objects.
                    var controllers = ToControllerSettings(connectionObjects, ixBuildable).ToList();
                    WarnAboutMultipleStations(controllers);

                    IEnumerable<ControllerResultDto> controllerResults;

                    // A new project is created only when neither the file nor its directory
                    // exists; an existing directory without the file throws instead. The hardware
                    // id is null when the device is not an IHardwareDevice.
                    if (!m_fileService.Exists(projectFilePath))
                    {
                        if (Directory.Exists(projectDirectoryPath))
                        {
                            throw new BuildPartException(string.Format(Texts.ProjectDirectoryExistsFormat, projectDirectoryPath));
                        }

                        var hardwareDevice = ixBuildable.Device as IHardwareDevice;
                        controllerResults = channel.Service.CreateProject(projectName, hardwareDevice?.HardwareId, controllers, solutionDirectoryPath);
                        // Creating a project marks the referenced HMI solution parts as needing a
                        // rebuild.
                        m_solutionsService.SetRebuildRequiredForSolutionParts(ixBuildable as IDevicePortalObject, HmiApplicationNameGenerator.HmiApplicationName);
                    }
                    else
                    {
                        // For an existing project, the file is opened and its controllers are
                        // replaced with the current list through SetControllers.
                        if (!channel.Service.OpenProject(projectFilePath))
                        {
                            var errorMessage = string.Format(PluginTexts.BuildErrorCouldNotOpenProject, Path.GetFileName(projectFilePath));
                            m_loggerFacade.Error(errorMessage, Texts.BuildOpenProjectLogCategory, Texts.BuildOpenProjectLogSource);
                            throw new Exception(errorMessage);
                        }

                        controllerResults = channel.Service.SetControllers(controllers);
                    }

                    // Set resolution if editable
                    if (ixBuildable.Device.IsResolutionEditable)
                    {
                        // Width and height are truncated to int when sent to the editor.
                        channel.Service.SetResolution((int)ixBuildable.ResolutionSettings.Resolution.Width, (int)ixBuildable.ResolutionSettings.Resolution.Height);
                    }

                    // Any controller result other than Success throws here, before names, tags or
                    // a save happen.
                    CheckControllerResults(controllerResults);

                    // Writes the controller names the editor reported back onto the connection
                    // objects.
                    m_ixNameService.ApplyControllerNames(connectionObjects, controllerResults);

                    m_solutionBuilder.SetSolutionData(this, (IDevicePortalObject)ixBuildable, HmiApplicationNameGenerator.HmiApplicationName);

                    var solutionParts = m_solutionsService.GetReferencedSolutionParts((IDevicePortalObject)ixBuildable).ToArray();

                    // Only solution parts that target the HMI application get scripts. Each such
                    // part gets a new script object from the provider, and the generated actions
                    // are appended to the part.
                    foreach (var solutionPart in solutionParts)
                    {
                        if (solutionPart.Target != HmiApplicationNameGenerator.HmiApplicationName)
                        {
                            continue;
                        }

                        var scriptObject = (IxScriptObject)m_scriptObjectProvider.Provide();
                        scriptObject.ScriptContext = solutionPart;
                        scriptObject.ImportFiles();
                        solutionPart.GeneratedScriptActions.AddRange(scriptObject.ScriptActions.OfType<ScriptActionInfo>());
                    }

                    var ixVariables = GetIxVariables(ixBuildable, connectionObjects, controllers);
                    var standardVariables = m_neoVarAdapter.GetStandardVariables(ixVariables).ToList();
                    // Example: two Ethernet connections set this to true, so AddTags puts station
                    // numbers in front of tag addresses.
                    var multipleStationsOnController = connectionObjects.OfType<EthernetConnectionObject>().Count() > 1;

                    // Tags are added first, then deletion compares existing generated tags against
                    // the same variable list.
                    AddTags(standardVariables, channel, multipleStationsOnController);
                    DeleteUnusedTags(standardVariables, channel);
                    SetupVnc(ixBuildable, channel);
                    SetupWebServer(ixBuildable, channel);
                    SetupSerialPorts(ixBuildable, channel);

                    m_messageService.AddMessage(Texts.BuildStepMessageHeader, Texts.BuildStepSaveMessage, LogLevel.Information);
                    // Saved before compiling so the compile uses the current project state.
                    channel.Service.Save();

                    m_messageService.AddMessage(Texts.BuildStepMessageHeader, Texts.BuildStepCompileMessage, LogLevel.Information);
                    // WaitAll blocks this worker thread until the compile ends; a failed compile
                    // surfaces as an AggregateException.
                    Task.WaitAll(channel.Service.BuildProject());

                    ixBuildable.IsIxBuildRequired = false;
                    // The hash is taken after Save and compile, so the next build compares against
                    // the file as it is now.
                    ixBuildable.ProjectFileHash = ComputeProjectHash(projectFilePath);

                    if (saveProject)
                    {
                        channel.Service.CloseProject();
                    }
                }
                finally
                {
                    channel.Service.SetSilentMode(true, true);
                }
            }

            ExecuteWithChannel(BuildProject, projectFilePath);
        }

        /// <summary>
        /// Opens the project only when the editor has a different project loaded, compiles it, then
        /// sends the output file to the target address and waits for the transfer event.
        /// </summary>
        private void Deploy(string ipAddress, IBuildable buildable)
        {
            if (!(buildable is IIxBuildable ixBuildable))
            {
                return;
            }

            var projectFilePath = Path.Combine(m_projectPropertiesService.ProjectPath, ixBuildable.FilePath);
            // Example: project C:\P\Dev\Dev.x gives
            // C:\P\Dev\<DeployOutputFolder>\<DeployFileName>.
            var buildFilePath = Path.Combine(Path.GetDirectoryName(projectFilePath), Texts.DeployOutputFolder, Texts.DeployFileName);

            void DeployBuildable(IIxApiCommunicationChannel channel)
            {
                var info = channel.Service.GetLoadedProject();

                // A null result means no project is loaded. The path comparison is an exact string
                // match, so a difference in casing also triggers a reopen.
                if (info == null || info.ProjectPath != projectFilePath)
                {
                    if (!channel.Service.OpenProject(projectFilePath))
                    {
                        var errorMessage = string.Format(PluginTexts.BuildErrorCouldNotOpenProject, Path.GetFileName(projectFilePath));
                        m_loggerFacade.Error(errorMessage, GetType().Name, nameof(IxProjectBuilder));
                        throw new Exception(errorMessage);
                    }
                }

                // Always compiles before deploying so the deploy file matches the current project.
                Task.WaitAll(channel.Service.BuildProject());

                m_messageService.AddMessage(Texts.DeployMessageHeader, string.Format(PluginTexts.DeployingProjectFormat, ApplicationBrandTexts.NeoBrandName), LogLevel.Information);

                channel.Service.Deploy(ipAddress, buildFilePath);

                // A timeout or unsuccessful result is reported only as a message, not an
                // exception, so DeployAsync carries on with the next buildable and completes
                // normally.
                if (!m_deployComplete.Wait(s_transferTimeout) || !m_lastDeployResult.Success)
                {
                    m_messageService.AddMessage(Texts.DeployMessageHeader, Texts.DeployFailedMessage, LogLevel.Error);
                }
            }

            ExecuteWithChannel(DeployBuildable, projectFilePath);
        }

        /// <summary>
        /// Asks before replacing an existing project directory; answering No cancels. Otherwise it
        /// deletes and recreates an empty directory and retrieves the project into it.
        /// </summary>
        private void Retrieve(string ipAddress, IBuildable buildable)
        {
            if (!(buildable is IIxBuildable ixBuildable))
            {
                return;
            }

            var projectDirectoryPath = Path.Combine(m_projectPropertiesService.ProjectPath, Path.GetDirectoryName(ixBuildable.FilePath));

            if (Directory.Exists(projectDirectoryPath))
            {
                if (m_messageBoxService.ShowYesNo(Texts.RetrieveOverwriteQuestion, Texts.RetrieveOverwriteCaption, CustomDialogIcons.Warning) == CustomDialogResults.No)
                {
                    return;
                }

                // Everything already in the project directory is removed before the retrieve.
                Directory.Delete(projectDirectoryPath, true);
            }

            Directory.CreateDirectory(projectDirectoryPath);

            void RetrieveProject(IIxApiCommunicationChannel channel)
            {
                channel.Service.RetrieveProject(ipAddress, projectDirectoryPath);

                // Waits on the same semaphore as deploy. On timeout or failure it reports a
                // message and leaves FilePath unchanged.
                if (!m_deployComplete.Wait(s_transferTimeout) || !m_lastDeployResult.Success)
                {
                    m_messageService.AddMessage(Texts.RetrieveMessageHeader, Texts.RetrieveFailedMessage, LogLevel.Error);
                    return;
                }

                var projectFiles = Directory.GetFiles(projectDirectoryPath, Texts.ProjectFileSearchPattern);

                // FilePath is updated only when exactly one project file arrived. The relative
                // directory is kept, and every Ix external tool of the device is pointed at the
                // new path. With zero or several files, nothing is updated.
                if (projectFiles.Length == 1)
                {
                    ixBuildable.FilePath = Path.Combine(Path.GetDirectoryName(ixBuildable.FilePath), Path.GetFileName(projectFiles[0]));

                    foreach (var externalTool in ixBuildable.Device.ExternalTools.OfType<IxExternalTool>())
                    {
                        externalTool.ProjectPath = ixBuildable.FilePath;
                    }
                }
            }

            // The argument is evaluated before RetrieveProject runs, so the channel is found from
            // the FilePath held before the retrieve.
            ExecuteWithChannel(RetrieveProject, Path.Combine(m_projectPropertiesService.ProjectPath, ixBuildable.FilePath));
        }

        /// <summary>
        /// Runs one action on a channel for the given project path; a null channel throws
        /// BuildPartException. Close runs only after a successful action. Pipe-not-found and
        /// timeout errors abort the channel and are rethrown as BuildPartException. Any other
        /// exception, including BuildPartException thrown by the action, propagates unchanged and
        /// skips both Close and Abort.
        /// </summary>
        private void ExecuteWithChannel(Action<IIxApiCommunicationChannel> action, string projectFilePath)
        {
            var channel = m_apiService.GetPluginCommunicationChannelFromPath(projectFilePath, true, true);

            if (channel == null)
            {
                throw new BuildPartException(PluginTexts.BuildErrorIxCommunication);
            }

            try
            {
                m_loggerFacade.TimeAction(() => action(channel));

                channel.Close();
            }
            catch (EndpointNotFoundException e)
            {
                var message = string.Format(PluginTexts.BuildErrorNoFoundPipe, PluginBrandTexts.IxDeveloperName);
                m_loggerFacade.Error(message, e.GetType().Name, nameof(IxDeviceTypePlugin));
                channel.Abort();
                // This path does not keep the original exception as the inner exception; the
                // timeout path below does.
                throw new BuildPartException(message);
            }
            catch (TimeoutException err)
            {
                var message = string.Format(PluginTexts.BuildErrorTimeout, PluginBrandTexts.IxDeveloperName);
                m_loggerFacade.Error(message, err.GetType().Name, nameof(IxDeviceTypePlugin));
                channel.Abort();
                throw new BuildPartException(message, err);
            }
        }

        #endregion Project Functions

        #region Build Functions

        /// <summary>
        /// Adds an information message when any Ethernet controller has more than one station, for
        /// example one controller with stations 1 and 2.
        /// </summary>
        private void WarnAboutMultipleStations(List<ControllerDto> controllers)
        {
            var hasMultipleStations = controllers
                .Where(controller => controller.ConnectionSettings is EthernetConnectionSettings)
                .Select(controller => (EthernetConnectionSettings)controller.ConnectionSettings)
                .Any(settings => settings.Stations.Count > 1);

            if (hasMultipleStations)
            {
                m_messageService.AddMessage(Texts.DebugMessageHeader, PluginTexts.BuildWarningManyEthernetStationsFirstForDefaultUsed, LogLevel.Information);
            }
        }

        /// <summary>
        /// Only buildables that are IDevicePortalObject have serial ports. Disabled ports are
        /// skipped, and each enabled port sends its port types converted to SerialPortType.
        /// </summary>
        private void SetupSerialPorts(IIxBuildable buildable, IIxApiCommunicationChannel channel)
        {
            // Set the serial port mode
            if (!(buildable is IDevicePortalObject device))
            {
                return;
            }

            var serialPorts = device.SerialPorts.Where(port => port.Enabled);

            foreach (var serialPort in serialPorts)
            {
                channel.Service.SetComPortMode(serialPort.PortName, serialPort.PortTypes.Cast<SerialPortType>().ToList());
            }
        }

        /// <summary>
        /// Buildables without VNC support are left alone. Null passwords are sent as empty strings.
        /// </summary>
        private static void SetupVnc(IIxBuildable buildable, IIxApiCommunicationChannel channel)
        {
            if (!(buildable is ISupportVnc vncBuildable))
            {
                return;
            }

            var vncSettings = new VncSettingsDto
            {
                Enable = vncBuildable.VncSettings.Enable,
                ViewOnlyPassword = vncBuildable.VncSettings.ViewOnlyPassword ?? string.Empty,
                FullAccessPassword = vncBuildable.VncSettings.FullAccessPassword ?? string.Empty,
                ViewerPort = vncBuildable.VncSettings.ViewerTcpPort,
                BrowserPort = vncBuildable.VncSettings.BrowserTcpPort
            };

            channel.Service.SetVncSettings(vncSettings);
        }

        /// <summary>
        /// Web server settings are copied as they are, with no replacement for null values.
        /// </summary>
        private static void SetupWebServer(IIxBuildable buildable, IIxApiCommunicationChannel channel)
        {
            if (!(buildable is ISupportWebServer webServerBuildable))
            {
                return;
            }

            var webServerSettings = new WebServerSettingsDto
            {
                Enable = webServerBuildable.WebServerSettings.Enable,
                Port = webServerBuildable.WebServerSettings.Port,
                EnableFormsAuthentication = webServerBuildable.WebServerSettings.EnableFormsAuthentication,
                Username = webServerBuildable.WebServerSettings.Username,
                Password = webServerBuildable.WebServerSettings.Password
            };

            channel.Service.SetWebServerSettings(webServerSettings);
        }

        /// <summary>
        /// Clears the naming prefix so tag names are used exactly as built here, and puts every tag
        /// under the one controller name from Texts. Example: a variable named Dev.Speed becomes
        /// TagPrefix followed by Dev_Speed, and its address is TagPrefix plus FullAddress.
        /// </summary>
        private void AddTags(List<StandardVariable> variables, IIxApiCommunicationChannel channel, bool multipleStationsOnController)
        {
            m_messageService.AddMessage(Texts.AddTagsMessageHeader, string.Format(Texts.AddTagsMessageFormat, variables.Count), LogLevel.Debug);

            channel.Service.SetNamingPrefix("");

            var controllerName = Texts.TagControllerName;

            foreach (var variable in variables)
            {
                var tagName = (Texts.TagPrefix + variable.FullName).Replace('.', '_');
                var address = Texts.TagPrefix + variable.FullAddress;

                // With several stations, the station number and separator go in front of the
                // address; variables without a station number keep the plain address.
                if (multipleStationsOnController && !string.IsNullOrEmpty(variable.StationNumber))
                {
                    address = variable.StationNumber + Texts.StationAddressSeparator + address;
                }

                // Unknown variable types pass through unchanged, as GetIxDataType returns them as
                // they are.
                var dataType = GetIxDataType(variable.Type);

                channel.Service.AddTag(tagName, controllerName, address, dataType, variable.Comment, variable.IxAlwaysActive);
            }
        }

        /// <summary>
        /// Flattens every standard variable with GetAllStandardVariables. A tag is deleted only
        /// when its name contains the generated-tag marker and no Ix variable formats to the same
        /// name, with dots turned into underscores, as the tag name without its prefix. Tags
        /// without the marker are never deleted.
        /// </summary>
        private void DeleteUnusedTags(List<StandardVariable> variables, IIxApiCommunicationChannel channel)
        {
            var tags = channel.Service.GetTags();

            var allVariables = new List<Variable>();

            foreach (var variable in variables)
            {
                allVariables.AddRange(variable.GetAllStandardVariables());
            }

            var unusedTags = tags
                .Where(tag => tag.Name.Contains(Texts.GeneratedTagMarker))
                .Where(tag => !allVariables.Exists(variable => variable.Ix &&
                    string.Format(Texts.IxTagNameFormat, Texts.IxTagPrefix, variable.FullName).Replace('.', '_') == m_ixNameService.GetNameWithoutPrefix(tag.Name)))
                .ToList();

            foreach (var tag in unusedTags)
            {
                m_messageService.AddMessage(Texts.RemoveTagsMessageHeader, string.Format(Texts.RemoveTagsMessageFormat, tag.Name), LogLevel.Information);
                channel.Service.DeleteTag(tag.Name);
            }
        }

        /// <summary>
        /// For each connected variable device, collects its own variables plus those of the
        /// solution parts it references. Devices reached over an Ethernet connection whose
        /// controller uses the station protocol get their variables' StationNumber set from the
        /// other end's port. Those variable objects are changed in place.
        /// </summary>
        private List<Variable> GetIxVariables(IIxBuildable buildable, ConnectionObject[] connectionObjects, List<ControllerDto> controllers)
        {
            var ixVariables = new List<Variable>();
            var ethernetConnections = connectionObjects.OfType<EthernetConnectionObject>().ToList();

            foreach (var variableDevice in m_ioService.GetConnectedVariableDevices(buildable as IPortalObject))
            {
                var deviceVariables = new List<Variable>();
                deviceVariables.AddRange(variableDevice.Variables);

                var device = variableDevice as IDevicePortalObject;

                if (device != null)
                {
                    foreach (var solutionPart in m_solutionsService.GetReferencedSolutionParts(device))
                    {
                        deviceVariables.AddRange(solutionPart.Variables);
                    }

                    var connection = ethernetConnections.FirstOrDefault(conn => conn.IsConnected(device.Id));

                    if (connection != null)
                    {
                        // Takes FirstDriverName unless it is null or empty, then SecondDriverName.
                        // The name is matched against controller DTO names, for example a
                        // connection with no first driver name and a second name of C2 uses
                        // controller C2.
                        var controllerName = !string.IsNullOrEmpty(connection.FirstDriverName) ? connection.FirstDriverName : connection.SecondDriverName;
                        var controller = controllers.FirstOrDefault(controllerDto => controllerDto.Name == controllerName);

                        if (controller?.ConnectionSettings is EthernetConnectionSettings ethernetSettings && ethernetSettings.ProtocolName == Texts.StationProtocolName)
                        {
                            SetConnectedObjects(buildable, connection, out _, out var otherConnectedObject);
                            var stationNumber = GetStationNumber(otherConnectedObject);
                            deviceVariables.ForEach(variable => variable.StationNumber = stationNumber.ToString());
                        }
                    }
                }

                ixVariables.AddRange(deviceVariables);
            }

            return ixVariables;
        }

        /// <summary>
        /// Throws on the first result that is not Success, with a message chosen by failure kind.
        /// Only unknown-driver results and unlisted results include DriverProgId in the message.
        /// </summary>
        private void CheckControllerResults(IEnumerable<ControllerResultDto> controllerResults)
        {
            foreach (var controllerResult in controllerResults)
            {
                if (controllerResult.Result == ControllerResult.Success)
                {
                    continue;
                }

                string errorMessage;

                switch (controllerResult.Result)
                {
                    case ControllerResult.DriverNotFound:
                        errorMessage = string.Format(PluginTexts.BuildErrorDriverNotFound, controllerResult.DriverProgId, PluginBrandTexts.IxDeveloperName);
                        break;
                    case ControllerResult.TerminalNotFound:
                        errorMessage = PluginTexts.BuildErrorTerminalNotFound;
                        break;
                    default:
                        errorMessage = string.Format(PluginTexts.BuildErrorOtherControllerError, controllerResult.DriverProgId);
                        break;
                }

                m_loggerFacade.Error(errorMessage, Texts.ControllerResultLogCategory, Texts.ControllerResultLogSource);
                throw new BuildPartException(errorMessage);
            }
        }

        /// <summary>
        /// Returns an empty string when the file is missing, which callers treat as "no hash".
        /// Otherwise it returns the MD5 of the file as lower-case hex. BitConverter.ToString gives
        /// pairs such as 0A-1B, and the configured separator is removed before lower-casing.
        /// </summary>
        private string ComputeProjectHash(string projectFilePath)
        {
            if (!File.Exists(projectFilePath))
            {
                return string.Empty;
            }

            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(projectFilePath))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace(Texts.HashByteSeparator, string.Empty).ToLower();
            }
        }

        private bool CheckDeviceSoftwareVersion(IIxBuildable buildable)
        {
            if (string.IsNullOrEmpty(buildable.Device.IxMinimumVersion))
            {
                return true;
            }

            var externalTool = m_externalToolProvider.Provide(buildable, new ExternalToolArgs() { Args = new[] { LaunchType.Build.ToString() } });

            if (!File.Exists(externalTool.IxPath))
            {
                throw new ExternalToolNotFoundException(string.Format(ApiTexts.MissingExternalTool, BrandedName));
            }

            var installedVersion = m_installedSoftwareService.GetFileVersion(externalTool.IxPath);

            if (!Version.TryParse(buildable.Device.IxMinimumVersion, out var minimumVersion))
            {
                return true;
            }

            if (minimumVersion > installedVersion)
            {
                return false;
            }

            return true;
        }

        #endregion Build Functions

        #region Controller Functions

        /// <summary>
        /// Soft-control devices always get a soft-control driver controller with a unique name.
        /// Other devices get no default controller when they have connections, and get the
        /// default-driver controller when they have none.
        /// </summary>
        private ControllerDto GetDefaultControllerSettings(ConnectionObject[] connectionObjects, IIxBuildable buildable)
        {
            var softControlConnection = m_softControlConnections.Provide(buildable.GetType(), false);

            if (softControlConnection != null)
            {
                var controllerName = m_ixNameService.GetUniqueControllerName(connectionObjects);

                return new ControllerDto
                {
                    DriverProgId = GetDriverProgId(Texts.SoftControlDriverName),
                    Name = controllerName
                };
            }

            if (connectionObjects.Any())
            {
                return null;
            }

            return CreateDefaultController(connectionObjects);
        }

        private ControllerDto CreateDefaultController(ConnectionObject[] connectionObjects)
        {
            var controllerName = m_ixNameService.GetUniqueControllerName(connectionObjects);

            return new ControllerDto
            {
                DriverProgId = GetDriverProgId(Texts.DefaultDriverName),
                Name = controllerName
            };
        }

        /// <summary>
        /// Custom function to convert a connection object to controller settings
        /// </summary>
        /// <param name="connectionObjects"></param>
        /// <param name="buildable"></param>
        /// <returns></returns>
        private IEnumerable<ControllerDto> ToControllerSettings(ConnectionObject[] connectionObjects, IIxBuildable buildable)
        {
            // Order is default controller, then serial, then Ethernet controllers; the serial and
            // Ethernet steps can store generated names on the connection objects.
            var controllers = new List<ControllerDto>();

            var defaultController = GetDefaultControllerSettings(connectionObjects, buildable);

            if (defaultController != null)
            {
                controllers.Add(defaultController);
            }

            AddSerialPortControllers(connectionObjects, buildable, controllers);

            AddEthernetControllers(connectionObjects, buildable, controllers);

            return controllers;
        }

        /// <summary>
        /// Groups Ethernet connections by the driver prog id from the negotiated protocol, so
        /// devices using the same driver share one controller. For example, two devices with the
        /// same protocol give one controller with two stations. Connections without a protocol log
        /// a warning and are skipped.
        /// </summary>
        private void AddEthernetControllers(IEnumerable<ConnectionObject> connectionObjects, IIxBuildable buildable, List<ControllerDto> controllers)
        {
            var dictionary = new Dictionary<string, ControllerDto>();

            foreach (var connectionObject in connectionObjects.OfType<EthernetConnectionObject>())
            {
                SetConnectedObjects(buildable, connectionObject, out var buildableConnectionObject, out var otherConnectionObject);

                var controller = GetDriverProgId(buildableConnectionObject, otherConnectionObject);

                if (controller == null)
                {
                    m_loggerFacade.Warning(PluginTexts.TemplateNotFoundMessage, PluginTexts.TemplateNotFoundHeader, PluginTexts.DeveloperCategory);
                    continue;
                }

                if (!dictionary.TryGetValue(controller, out var controllerSettings))
                {
                    // The first connection for a driver creates the controller with one station:
                    // the other end's station number and IP address.
                    var stationList = new List<Station>
                    {
                        new Station(GetStationNumber(otherConnectionObject), GetIpAddress(otherConnectionObject))
                    };

                    // The template file text is read through the file service, and .Result blocks
                    // until the read finishes.
                    var task = GetProjectTemplateData(buildableConnectionObject, otherConnectionObject);

                    var ethernetSettings = new EthernetConnectionSettings(stationList)
                    {
                        ProtocolName = task.Result.Contains("Runtime-C50") ? "IP-C50_Slave" : string.Empty
                    };

                    var uniqueControllerName = GetUniqueControllerName(buildable, connectionObject, connectionObjects);
                    var connectionSettings = new ControllerDto
                    {
                        Name = uniqueControllerName,
                        DriverProgId = GetDriverProgId(controller),
                        TemplateCfgFile = task.Result,
                        ConnectionSettings = ethernetSettings
                    };

                    dictionary.Add(controller, connectionSettings);
                }
                else
                {
                    // extend list
                    var stationList = new Station(GetStationNumber(otherConnectionObject), GetIpAddress(otherConnectionObject));
                    ((EthernetConnectionSettings)controllerSettings.ConnectionSettings).Stations.Add(stationList);

                    // Later connections with the same driver add a station and copy the existing
                    // controller's name into this connection's driver name for the buildable's
                    // end.
                    SetDriverName(controllerSettings.Name, buildable, connectionObject);
                }
            }

            foreach (var controller in dictionary)
            {
                controllers.Add(controller.Value);
            }
        }

        /// <summary>
        /// Creates at most one controller per local serial port name; later connections on a port
        /// already seen are skipped even if they reach a different device. The port is recorded
        /// before the protocol lookup, so if the first connection on a port has no protocol, no
        /// controller is ever made for that port.
        /// </summary>
        private void AddSerialPortControllers(ConnectionObject[] connectionObjects, IIxBuildable buildable,
            List<ControllerDto> controllers)
        {
            var comPorts = new List<string>();

            foreach (var connectionObject in connectionObjects.OfType<SerialConnectionObject>())
            {
                SetConnectedObjects(buildable, connectionObject, out var buildableConnectionObject, out var otherConnectionObject);

                // Same serial port can be added only once
                if (comPorts.Contains(buildableConnectionObject.PortName))
                {
                    continue;
                }

                comPorts.Add(buildableConnectionObject.PortName);

                var driverProgId = GetDriverProgId(buildableConnectionObject, otherConnectionObject);

                if (driverProgId == null)
                {
                    continue;
                }

                // Turns the bare driver id into the full prog id form, as for Ethernet
                // controllers.
                driverProgId = GetDriverProgId(driverProgId);

                var task = GetProjectTemplateData(buildableConnectionObject, otherConnectionObject);

                var uniqueControllerName = GetUniqueControllerName(buildable, connectionObject, connectionObjects);
                var controllerDto = new ControllerDto
                {
                    DriverProgId = driverProgId,
                    TemplateCfgFile = task.Result,
                    Name = uniqueControllerName,
                    ConnectionSettings = new SerialConnectionSettings(
                        connectionObject.BaudRate,
                        GetComPort(buildableConnectionObject.PortName),
                        (int)connectionObject.DataBits,
                        connectionObject.StopBits,
                        connectionObject.Parity,
                        connectionObject.SerialPortType
                    )
                };

                controllers.Add(controllerDto);
            }
        }

        /// <summary>
        /// Uses the driver name stored on the buildable's end of the connection when it is not
        /// null; an empty string counts as set. Otherwise it generates a unique name from all
        /// connections and stores it on that end, so later builds reuse it.
        /// </summary>
        private string GetUniqueControllerName(IIxBuildable buildable, IConnectionObject connectionObject, IEnumerable<ConnectionObject> connectionObjects)
        {
            var controllerName = connectionObject.First.Id == buildable.Id
                ? connectionObject.FirstDriverName
                : connectionObject.SecondDriverName;

            if (controllerName != null)
            {
                return controllerName;
            }

            controllerName = m_ixNameService.GetUniqueControllerName(connectionObjects);

            if (connectionObject.First.Id == buildable.Id)
            {
                connectionObject.FirstDriverName = controllerName;
            }
            else
            {
                connectionObject.SecondDriverName = controllerName;
            }

            return controllerName;
        }

        /// <summary>
        /// Writes the name onto whichever end of the connection is the buildable, matching by Id.
        /// </summary>
        private void SetDriverName(string controllerName, IIxBuildable buildable, IConnectionObject connectionObject)
        {
            if (connectionObject.First.Id == buildable.Id)
            {
                connectionObject.FirstDriverName = controllerName;
                return;
            }

            connectionObject.SecondDriverName = controllerName;
        }

        /// <summary>
        /// Finds the other device's Ethernet port with the same port name; First throws when no
        /// port matches. The port's station number is then converted with Convert.ToInt32.
        /// </summary>
        private static int GetStationNumber(ConnectedObject connectedObject)
        {
            var port = ((IDevicePortalObject)connectedObject.PortalObject).EthernetPorts.First(item => item.PortName == connectedObject.PortName);
            return Convert.ToInt32(port.StationNumber);
        }

        private static string GetIpAddress(ConnectedObject connectedObject)
        {
            var port = ((IDevicePortalObject)connectedObject.PortalObject).EthernetPorts.First(item => item.PortName == connectedObject.PortName);
            return port.IPAddress;
        }

        /// <summary>
        /// Example: if Second.Id equals the buildable Id, soloConnectedObject is Second and
        /// otherConnectedObject is First.
        /// </summary>
        private static void SetConnectedObjects(IIxBuildable buildable, ConnectionObject match,
            out ConnectedObject soloConnectedObject, out ConnectedObject otherConnectedObject)
        {
            soloConnectedObject = match.First.Id == buildable.Id ? match.First : match.Second;
            // A reference comparison against the end chosen above, so the other end is always the
            // one not picked.
            otherConnectedObject = match.First == soloConnectedObject ? match.Second : match.First;
        }

        /// <summary>
        /// Returns null when no protocol with an HMI target can be negotiated; otherwise it returns
        /// the DriverProgId of the first HMI target.
        /// </summary>
        private string GetDriverProgId(ConnectedObject firstObject, ConnectedObject otherObject)
        {
            var protocol = GetProtocol(firstObject, otherObject);

            if (protocol == null)
            {
                return null;
            }

            var driverProgId = protocol.ProtocolTargets.OfType<HmiProtocolTarget>().First().DriverProgId;
            return driverProgId;
        }

        private string GetDriverProgId(string controller)
        {
            // Example: driver X becomes X_Runtime_X followed by the configured suffix.
            return controller + "_Runtime_" + controller + Texts.DriverProgIdSuffix;
        }

        /// <summary>
        /// Returns a null task when no protocol is found; otherwise it returns a task that reads
        /// the first HMI target's template file text.
        /// </summary>
        private Task<string> GetProjectTemplateData(ConnectedObject firstObject, ConnectedObject otherObject)
        {
            var protocol = GetProtocol(firstObject, otherObject);
            if (protocol == null)
            {
                return null;
            }

            var protocolTargett = protocol.ProtocolTargets.OfType<HmiProtocolTarget>().First();
            var path = protocolTargett.AbsoluteCfgFileTemplatePath;
            return m_fileService.ReadTextAsync(path);
        }

        private IProtocol GetProtocol(IConnectedObject firstObject, IConnectedObject otherObject)
        {
            // Restricts negotiation to protocols with HMI targets.
            return m_protocolNegotiator.GetProtocol(firstObject, otherObject, new[]
            {
                typeof (HmiProtocolTarget)
            });
        }

        /// <summary>
        /// Maps the four known port names to 1 through 4; any other name maps to 0.
        /// </summary>
        private static int GetComPort(string portName)
        {
            if (portName == SerialConstants.ComPortNames.ComPortCom1) return 1;
            if (portName == SerialConstants.ComPortNames.ComPortCom2) return 2;
            if (portName == SerialConstants.ComPortNames.ComPortCom3) return 3;
            if (portName == SerialConstants.ComPortNames.ComPortCom4) return 4;
            return 0;
        }

        #endregion Controller Functions

        #region Log to output

        /// <summary>
        /// Stores the result before releasing so the waiting thread reads it. Release is called
        /// only when the count is 0, because a second Release on a semaphore with maximum 1 would
        /// throw SemaphoreFullException.
        /// </summary>
        private void Deploy_Completed(object sender, DeployResult result)
        {
            m_lastDeployResult = result;
            if (m_deployComplete.CurrentCount == 0) m_deployComplete.Release();
        }

        #endregion Log to output

        #region Static Helper Methods

        /// <summary>
        /// Maps variable type names to Ix data types, with several names sharing one Ix type; any
        /// unmatched type name is returned unchanged.
        /// </summary>
        private static string GetIxDataType(string variableType)
        {
            if (variableType == Texts.VariableTypeA1 || variableType == Texts.VariableTypeA2)
            {
                return Texts.IxDataTypeA;
            }

            if (variableType == Texts.VariableTypeB1)
            {
                return Texts.IxDataTypeB;
            }

            if (variableType == Texts.VariableTypeC1 || variableType == Texts.VariableTypeC2)
            {
                return Texts.IxDataTypeC;
            }

            if (variableType == Texts.VariableTypeD1)
            {
                return Texts.IxDataTypeD;
            }

            if (variableType == Texts.VariableTypeE1)
            {
                return Texts.IxDataTypeE;
            }

            if (variableType == Texts.VariableTypeF1)
            {
                return Texts.IxDataTypeF;
            }

            if (variableType == Texts.VariableTypeG1 || variableType == Texts.VariableTypeG2 ||
                variableType == Texts.VariableTypeG3 || variableType == Texts.VariableTypeG4)
            {
                return Texts.IxDataTypeG;
            }

            if (variableType == Texts.VariableTypeH1 || variableType == Texts.VariableTypeH2)
            {
                return Texts.IxDataTypeH;
            }

            return variableType;
        }

        #endregion Static Helper Methods
    }
}
