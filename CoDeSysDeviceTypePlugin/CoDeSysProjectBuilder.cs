/*
 * Drives an external CoDeSys instance through plugin communication channels. For each
 * ICoDeSysBuildable it creates or opens a device project, imports archives, device descriptions
 * and libraries, configures tasks, connections, variables and IO mappings, and then builds and
 * saves the project. BuildAsync and DeployAsync do their work on thread-pool tasks and route each
 * buildable through the private Clean method, which does the full generation and clears
 * IsCodesysBuildRequired once the build succeeds. DeployAsync rebuilds a buildable only when
 * IsBuildRequired is set, then opens its project in a channel and pushes it to a target address.
 * Channel failures are logged, the channel is aborted, and the error is rethrown as a
 * BuildPartException; channels are disposed in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.AutomationPortal.Api.Variables;
using TelriRa.AutomationPortal.Api.Composition;
using TelriRa.Common.Messages;
using TelriRa.CommonSystemServices.IO;
using TelriRa.CommonSystemServices.Registry;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Brand;
using TelriRa.CoDeSysDeviceTypePlugin.Script;
using TelriRa.CoDeSysDeviceTypePlugin.Texts;
using Cinch;
using Portal.Api.Contract;
using TelriRa.CoDeSysDeviceTypePlugin.Api.Connections;
using LogLevel = TelriRa.Common.Messages.LogLevel;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
	/// <summary>
	/// Builder for CoDeSys projects.
	/// </summary>
	[Export(typeof(IBuilder))]
	internal class CoDeSysProjectBuilder : CoDeSysProjectBuilderBase, IBuilder
	{
        private readonly ILoggerFacade logger;
        private readonly IRepository<IPortalObject> solutionObjectsRepository;
        private readonly IProjectPropertiesService projectPropertiesService;
        private readonly IFileService fileService;
        private readonly IPluginService pluginService;
        /// <summary>
        /// Lookup of connection providers keyed by the type each provider reports from
        /// GetSupportedType; Clean asks it for the buildable's runtime type.
        /// </summary>
        private readonly TypeBasedProviders<ISoftControlConnection> connectionCommProviders;
	    private readonly ICoDeSysDevDescFileService codesysDevDescFileService;
	    private readonly ISolutionsService solutionsService;
	    private readonly IVariableService variableService;

        private readonly IMessageService messageService;

        /// <summary>
        ///     Service dealing with saving user choices between builds.
        /// </summary>
        private readonly IRememberChoiceMessageBoxService rememberChoiceMessageBoxService;

        private readonly IMessageBoxService messageBoxService;
	    private readonly IStationNumberValidator stationNumberValidator;
	    private readonly IInstalledSoftwareService installedSoftwareService;
	    private readonly IUserSettings userSettings;
	    private readonly IIOService ioService;
	    /// <summary>
	    /// Clean asks it for one script object per solution part whose target is "Codesys".
	    /// </summary>
	    private readonly CoDeSysScriptObjectProvider scriptObjectProvider;
        
        /// <summary>
        /// Queried from the repository on every access, so each Clean sees the connection objects
        /// present at that moment.
        /// </summary>
        private IEnumerable<ConnectionObject> Connections => solutionObjectsRepository.GetOfType<ConnectionObject>();

	    #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CoDeSysProjectBuilder"/> class.
        /// </summary>
	    [ImportingConstructor]
	    public CoDeSysProjectBuilder(ILoggerFacade logger,
	        IProjectPropertiesService projectPropertiesService,
	        IRepository<IPortalObject> solutionObjectsRepository,
	        IProtocolNegotiator protocolNegotiator,
	        IFileService fileService,
	        IPluginService pluginService,
	        [ImportMany] IEnumerable<ISoftControlConnection> connectionCommProviders,
	        ICoDeSysDevDescFileService codesysDevDescFileService,
	        ISolutionsService solutionsService,
	        IVariableService variableService,
	        IMessageService messageService,
	        IRememberChoiceMessageBoxService rememberChoiceMessageBoxService,
	        IMessageBoxService messageBoxService,
	        IStationNumberValidator stationNumberValidator,
	        ISolutionBuilder solutionBuilder,
	        IInstalledSoftwareService installedSoftwareService,
	        IUserSettings userSettings,
	        IIOService ioService,
	        CoDeSysScriptObjectProvider scriptObjectProvider,
			[ImportMany] IEnumerable<IConnectionDtoProvider> connectionDtoProvider) : base(solutionsService, protocolNegotiator, messageService, solutionBuilder, connectionDtoProvider, solutionObjectsRepository)
	    {
	        this.fileService = fileService;
	        this.messageBoxService = messageBoxService;
	        this.installedSoftwareService = installedSoftwareService;
	        this.projectPropertiesService = projectPropertiesService;
	        this.stationNumberValidator = stationNumberValidator;
	        this.codesysDevDescFileService = codesysDevDescFileService;
	        this.variableService = variableService;
	        this.ioService = ioService;
	        this.messageService = messageService;
	        this.rememberChoiceMessageBoxService = rememberChoiceMessageBoxService;
	        this.logger = logger;
	        this.scriptObjectProvider = scriptObjectProvider;
	        this.solutionsService = solutionsService;
	        this.userSettings = userSettings;
	        this.solutionObjectsRepository = solutionObjectsRepository;
	        this.pluginService = pluginService;
	        {
	            // Wraps the imported providers so that one can be looked up by the type it
	            // supports.
	            this.connectionCommProviders = new TypeBasedProviders<ISoftControlConnection>(connectionCommProviders, i => i.GetSupportedType());
	        }
        }
        #endregion

        #region Properties

        /// <summary>
        ///     The type of buildable supported by this builder.
        /// </summary>
        public Type SupportedBuildableType => typeof(ICoDeSysBuildable);

	    /// <summary>
	    /// Used in the missing external tool message raised by ShouldAttemptBuild.
	    /// </summary>
	    public string BrandedName => PluginBrandTexts.CoDeSysProductName;

	    #endregion

        #region Public methods

        /// <summary>
        ///     Delete shared objects so that they can be regenerated with changed content.
        /// </summary>
        /// <param name="devicePortalObject">The target device portal object.</param>
        /// <param name="solutionObject">The solution portal object.</param>
        void IBuilder.DeleteSharedObjects(IDevicePortalObject devicePortalObject, SolutionPortalObject solutionObject)
        {
            // Uses whichever plugin channel is already open, without creating one, and removes the
            // portal subfolder named by the solution's type name.
            var newComChannel = pluginService.GetOpenPluginCommunicationChannel();
            newComChannel.Service.DeletePortalSubFolder(solutionObject.SolutionTypeName);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Only touches projects that already have an open channel for their full path; buildables
        /// without one are skipped. Each open project is saved and then closed. Reached through
        /// IBuilder.CloseOpenProject.
        /// </summary>
        private void Save(IEnumerable<IBuildable> buildables)
        {
            foreach (var deviceBuildable in buildables.OfType<ICoDeSysBuildable>())
            {
                var comChannel = pluginService.GetOpenPluginCommunicationChannelFromPath(Path.Combine(projectPropertiesService.ProjectPath, deviceBuildable.FilePath));

                if (comChannel == null)
                {
                    continue;
                }

                comChannel.Service.SaveProject();
                comChannel.Service.CloseProject();
            }
        }

        private void SaveProject(IEnumerable<IBuildable> buildables)
        {
            foreach (var deviceBuildable in buildables.OfType<ICoDeSysBuildable>())
            {
                // The channel is requested with useSavedDllVersion false, and CreateComChannel
                // throws a BuildPartException when no channel can be obtained. Reached through
                // IBuilder.Save.
                var comChannel = this.CreateComChannel(Path.Combine(projectPropertiesService.ProjectPath, deviceBuildable.FilePath), false);

                if (comChannel == null)
	            {
	                continue;
	            }

                comChannel.Service.SaveProject();
            }
        }

        /// <summary>
        /// Reached through IBuilder.Clean: closes each project in CoDeSys and then removes its
        /// folder from disk.
        /// </summary>
        private void CloseOpenProject(IEnumerable<IBuildable> buildables)
        {
            foreach (var deviceBuildable in buildables.OfType<ICoDeSysBuildable>())
            {
                var comChannel = this.CreateComChannel(Path.Combine(projectPropertiesService.ProjectPath, deviceBuildable.FilePath), false);

                if (comChannel != null)
                {
                    comChannel.Service.CloseProject();
                }

                // The folder containing the project file is deleted recursively, so all generated
                // content for that device goes with it.
                var projectPath = Path.GetDirectoryName(Path.Combine(projectPropertiesService.ProjectPath, deviceBuildable.FilePath));

                if (Directory.Exists(projectPath))
                {
                    Directory.Delete(projectPath, true);
                }
            }
        }

        #endregion

        #region IBuilder

        #region BuildAsync

        /// <summary>
        ///     Builds the buildables given.
        /// </summary>
        /// <param name="buildables">The <see cref="IBuildable"/>s to build.</param>
        public Task BuildAsync(IEnumerable<IBuildable> buildables)
        {
            // Each buildable goes through Clean with saveProject false, so any project left open
            // in CoDeSys after the build stays open.
            return Task.Run(() =>
            {
                foreach (var buildable in buildables)
                {
                    Clean(buildable, false);
                }
            });
        }

        #endregion

        #region RefreshAsync

        /// <summary>
        ///     Refresh only the deployment files for the <see cref="IBuildable"/>s to refresh.
        /// </summary>
        /// <param name="buildables">The <see cref="IBuildable"/>s to refresh.</param>
        public Task RefreshAsync(IEnumerable<IBuildable> buildables)
        {
            return Task.Run(() =>
            {
                foreach (var buildable in buildables)
                {
                    this.RefreshSingleBuildable(buildable);
                }

            });
        }

        private void RefreshSingleBuildable(IBuildable buildable)
        {
            if (this.variableService == null)
            {
                return;
            }
        }
        #endregion

        #region DeployAsync

        /// <summary>
        ///     Builds and deploys the project to a given ip address.
        /// </summary>
        /// <param name="ipAddress"> The ip address to build and deploy to.</param>
        /// <param name="buildables">The <see cref="IBuildable" /> that will be deployed.</param>
        public Task DeployAsync(string ipAddress, IEnumerable<IBuildable> buildables)
        {
            return Task.Run(() =>
            {
                foreach (var buildable in buildables)
                {
                    // Only the IsBuildRequired flag decides whether to rebuild here; Clean also
                    // checks IsCodesysBuildRequired on its own. Deploy runs whether or not the
                    // build step did anything.
                    if (buildable.IsBuildRequired)
                    {
                        this.Clean(buildable, false);
                    }

                    this.Deploy(buildable, ipAddress);
                }
            });
        }

        /// <summary>
        ///     Builds and deploys the project to the active address of the device.
        /// </summary>
        /// <param name="buildable">The <see cref="IBuildable" /> that will be deployed.</param>
        private void Deploy(IBuildable buildable, string ipAddress)
        {
            // Buildables that are not device portal objects are skipped silently.
            if (!(buildable is IDevicePortalObject devicePortalObject))
            {
                return;
            }

            var ethernetPortsString = devicePortalObject
                .EthernetPorts.Select(p => p.IPAddress);

            // An empty or null address falls back to the active VNC address chosen from the
            // device's ethernet ports. If that also yields nothing, a plain Exception is thrown,
            // not a BuildPartException.
            ipAddress = string.IsNullOrEmpty(ipAddress) ? EthernetPortStatusChecker.GetActiveVncIpAddress(ethernetPortsString) : ipAddress;

            if(string.IsNullOrEmpty(ipAddress))
            {
                throw new Exception(ApiTexts.MissingTargetAddress);
            }

            // This type check comes after address resolution, so a device without any address
            // throws before the wrong-type message can be added.
            if (!(buildable is ICoDeSysBuildable codesysBuildable))
            {
                this.messageService.AddMessage(PluginTexts.IncorrectBuildableType, LogLevel.Error);
                return;
            }

            string projectFile = Path.Combine(this.projectPropertiesService.ProjectPath, codesysBuildable.FilePath);

            bool? choiceRemembered = this.rememberChoiceMessageBoxService.ShowYesNoOrGetStoredChoice(
                PluginTexts.QueryWritePauseBeforeDeploy,
                PluginTexts.LocalizedString10,
                PluginTexts.LocalizedString11);
            // The stored or answered choice enables writing in run only when it is exactly true;
            // null and false both mean no.
            bool shouldWriteInRun = choiceRemembered == true;

            // Created outside the try block, so a failure to get a channel escapes as the
            // BuildPartException from CreateComChannel rather than through the handlers below.
            IPluginCommunicationChannel comChannel = this.CreateComChannel(projectFile);

            void OpenProjectAndDeploy()
            {
                // The project is reopened only when the channel has a different path loaded; the
                // comparison is an exact string match on the combined path.
                if (comChannel.Service.GetProjectPath() != projectFile)
                {
                    comChannel.Service.OpenProject(CodeSysPluginHost.Device, projectFile);
                }

                messageService.AddMessage(PluginTexts.OpeningCodeSysProjectToDeploy,
                    PluginTexts.LocalizedString04,
                    LogLevel.Information);
                comChannel.Service.DeployProject(ipAddress, shouldWriteInRun);
            }

            try
            {
                // The open-and-deploy steps run through the logger's TimeAction helper, so any
                // exception they throw reaches the handlers below.
                this.logger.TimeAction(OpenProjectAndDeploy);
            }
            catch(EndpointNotFoundException)
            {
                // The endpoint could not be reached; the message names the product rather than
                // quoting the exception.
                string message = string.Format(
                    PluginTexts.LocalizedString01,
                    PluginBrandTexts.CoDeSysProductName);

                logger.Error(message, LogDestination.File | LogDestination.ActivityLog, LogFolder.Message);
                // The channel is aborted before the rethrow, and the finally block still disposes
                // it.
                comChannel.Abort();
                throw new BuildPartException(message);
            }
            catch (Exception exception)
            {
                // Any other failure, including a BuildPartException thrown inside, is wrapped
                // again, using the original exception's message.
                string message = string.Format(
                    PluginTexts.LocalizedString06,
                    exception.Message);

                logger.Error(message, LogDestination.File | LogDestination.ActivityLog, LogFolder.Message);
                comChannel.Abort();
                throw new BuildPartException(message);
            }
            finally
            {
                comChannel?.Dispose();
            }
        }

        #endregion

        #region RetrieveAsync

        /// <summary>
        ///     Retrieve files from the <see cref="IBuildable"/>s target.
        /// </summary>
        /// <param name="ipAddress">The target ip address.</param>
        /// <param name="buildables">The <see cref="IBuildable"/>s to retrieve files for.</param>
        /// <returns>True if retrieve was successful, otherwise false.</returns>
        public Task RetrieveAsync(string ipAddress, IEnumerable<IBuildable> buildables)
        {
            return Task.FromResult(false);
        }

        #endregion
        #region Build parts

        private bool ShouldAttemptBuild(ICoDeSysBuildable codesysBuildable)
        {
            if (string.IsNullOrEmpty(codesysBuildable.Device.CodesysMinimumVersion) == false)
			{
                // The executable path comes from user settings, or the default path when no
                // setting is stored. A missing file stops the build with
                // ExternalToolNotFoundException instead of returning false.
                string path = userSettings.GetPropertyOrDefault(CoDeSysExternalTool.CodesysPathKey, CoDeSysExternalTool.DefaultCodesysPath);

                if (File.Exists(path) == false)
                {
                    throw new ExternalToolNotFoundException(
                        string.Format(ApiTexts.MissingExternalTool, this.BrandedName));
                }

                var version = installedSoftwareService.GetFileVersion(path);

                if (Version.TryParse(codesysBuildable.Device.CodesysMinimumVersion, out Version minimumVersion)
                    && minimumVersion > version)
                {
                    return false;
                }
            }

            return true;
		}

	    /// <summary>
	    /// Shows the error on the UI thread (a method of its own, so that building touches WPF only when it shows one).
	    /// </summary>
	    private void ShowErrorOnUiThread(string message) =>
	        Application.Current.Dispatcher.BeginInvoke((Action)(() => this.messageBoxService.ShowError(message)));

		/// <summary>
		/// Adds each library by name, company, version and path, in the device's order, with no
		/// deduplication here.
		/// </summary>
		private static void EnsureLibrariesAdded(ICoDeSysDevice codesysDevice, IPluginCommunicationChannel comChannel)
		{
			foreach (CodesysLibraryFile libraryFile in codesysDevice.AbsoluteCodesysLibraryFiles)
            {
                comChannel.Service.AddLibrary(libraryFile.Name, libraryFile.Company, libraryFile.Version, libraryFile.Path);
            }
        }

	    /// <summary>
	    /// Creates an IPluginCommunicationChannel and throws an exception if it fails
	    /// </summary>
	    private IPluginCommunicationChannel CreateComChannel(string path, bool useSavedDllVersion = true)
	    {
	        IPluginCommunicationChannel comChannel = pluginService.GetPluginCommunicationChannelFromPath(path, true, useSavedDllVersion);

            if (comChannel == null)
	        {
	            throw new BuildPartException(PluginTexts.ErrorCreatingCommunicationChannel);
	        }

	        return comChannel;
	    }

        private void AddFileAsInfo(string projectFile, ICoDeSysBuildable buildable)
        {
            // Written to both the log file and the activity log, before the portal-object check,
            // so it is logged for every buildable.
            this.logger.Info(
                string.Format(PluginBrandTexts.CoDeSysProjectBuilderLoggingText, projectFile, buildable.Id),
                LogDestination.File | LogDestination.ActivityLog,
                LogFolder.Message);

            // The user-facing message needs the portal object's name, so buildables that are not
            // portal objects get only the log entry.
            if (!(buildable is IPortalObject portalObject))
            {
                return;
            }

            var solutionName = portalObject.Name;

            this.messageService.AddMessage(
                PluginTexts.CreatingCodesysSolution,
                PluginTexts.BuildingSolution + solutionName + PluginTexts.FromDevice + buildable.Device.Name,
                LogLevel.Information);
        }

        private static void EnsureArchivesAdded(ICoDeSysDevice codesysDevice, IPluginCommunicationChannel comChannel)
        {
            // Archive paths are deduplicated with the default string comparer, so the same path
            // listed twice is imported once, but paths differing only in letter case are imported
            // separately.
            using (var enumerator = codesysDevice.AbsoluteCodesysArchiveFiles.Select(f => f.Path).Distinct().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var archivePath = enumerator.Current;

                    comChannel.Service.ImportArchive(archivePath);
                }
            }
        }

        private void EnsureDevDescFilesAdded(ICoDeSysBuildable buildable, IPluginCommunicationChannel comChannel)
        {
            this.EnsureDevDescFilesAdded(buildable.Device.AbsoluteDevDescFiles, comChannel);
        }

        private void EnsureDevDescFilesAdded(IEnumerable<DevDescFile> devDescFiles, IPluginCommunicationChannel comChannel)
        {
            // Sorting descending on IsRelated imports related description files before the
            // non-related ones.
            using (var enumerator = devDescFiles.OrderByDescending(f => f.IsRelated).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var devDescFile = enumerator.Current;

                    try
                    {
                        // A failed import only produces a warning and an activity-log entry, so
                        // the remaining files are still tried and the build continues.
                        comChannel.Service.ImportDevice(devDescFile.Path);
                    }
                    catch (Exception ex)
                    {
                        messageService.AddMessage(PluginTexts.WarningWhenAddingDeviceToCoDeSys,
                            PluginTexts.WarningMessageWhenAddingDevice + devDescFile.Path, LogLevel.Warning);
                        logger.Error(ex.Message, LogDestination.ActivityLog, LogFolder.Message);
                    }
                }
            }
        }

	    Task IBuilder.Clean(IEnumerable<IBuildable> buildables)
	    {
	        // Runs on a worker thread: each project is closed and its folder deleted.
	        return Task.Run(() => this.CloseOpenProject(buildables));
	    }

	    Task IBuilder.Save(IEnumerable<IBuildable> buildables)
	    {
	        // Runs on a worker thread: each project is saved and left open.
	        return Task.Run(() => this.SaveProject(buildables));
	    }

	    Task IBuilder.CloseOpenProject(IEnumerable<IBuildable> buildables)
	    {
	        // Runs on a worker thread: each project that already has an open channel is saved and
	        // closed.
	        return Task.Run(() => this.Save(buildables));
	    }

	    /// <summary>
		/// Clean a single buildable.
		/// </summary>
		/// <param name="buildable">Buildable to clean.</param>
		/// <param name="saveProject">True to save project after cleaning, false if not.</param>
		private void Clean(IBuildable buildable, bool saveProject = true)
		{
			// Buildables that are not CoDeSys buildables, or whose IsCodesysBuildRequired is
			// false, are skipped, so repeated builds do nothing until the flag is set again.
			if (!(buildable is ICoDeSysBuildable codesysBuildable) || !codesysBuildable.IsCodesysBuildRequired)
			{
				return;
			}

			if (!this.ShouldAttemptBuild(codesysBuildable))
		    {
		        // The error box is only queued on the UI thread, and the exception is thrown
		        // straight away, so the build stops without waiting for the user.
		        var message = string.Format(PluginTexts.LocalizedString03, codesysBuildable.Device.CodesysMinimumVersion);

		        this.ShowErrorOnUiThread(message);

                throw new BuildPartException(message);
		    }

			// The first non-related device description defines the project's device. If there is
			// none, or its info cannot be read, the method returns without building and the flag
			// stays true.
			var deviceDescFile = codesysBuildable.Device.AbsoluteDevDescFiles.FirstOrDefault(f => f.IsRelated == false);

			if (deviceDescFile == null)
			{
				return;
			}

			if (!codesysDevDescFileService.GetDeviceInfo(
				deviceDescFile.Path,
				out int deviceType,
				out string deviceName,
				out string deviceProfile))
            {
                return;
            }

            var projectFile = Path.Combine(projectPropertiesService.ProjectPath, codesysBuildable.FilePath);
            var codesysProjectPath = Path.GetDirectoryName(projectFile);
            var projectFileName = Path.GetFileName(projectFile);

			// Invalid station numbers only add an error message; the build still goes on.
			if (!this.stationNumberValidator.AreStationNumbersValid(buildable as IDevicePortalObject))
			{
				this.messageService.AddMessage(PluginTexts.StationNumbersInvalidCaption, PluginTexts.LocalizedString05, LogLevel.Error);
			}

			this.AddFileAsInfo(projectFileName, codesysBuildable);

            var connectionObjects = this.Connections
				.Where(x => x.IsConnected(buildable.Id)).ToArray();

			// A provider registered for the buildable's runtime type replaces the connected
			// objects with its own PLC connection selection; without one, all connected objects
			// are used.
			var connectionCommProvider = this.connectionCommProviders.Provide(codesysBuildable.GetType(), false);
			if (connectionCommProvider != null)
			{
				connectionObjects = connectionCommProvider
					.GetPlcConnections(connectionObjects).ToArray();
			}

			// Obtained before the try block, so a failure here is not caught by the handlers below
			// and no channel needs aborting.
			var comChannel = this.CreateComChannel(projectFile);

            try
            {
                var codesysService = comChannel.Service;

                string currentProjectPath = codesysService.GetProjectPath();

                // When the channel already has a project loaded, saveProject is forced to false,
                // so the final CloseProject is skipped and that project stays open.
                if (saveProject)
                {
                    if (!String.IsNullOrEmpty(currentProjectPath))
                    {
                        saveProject = false;
                    }
                }

                // Ensure naming prefix is set
                codesysService.SetNamingPrefix(projectPropertiesService.ObjectNamePrefix);

                // Import archives and device description files that might be required by the project's device.
                EnsureArchivesAdded(codesysBuildable.Device, comChannel);
                // Imported before the project is opened or created, the step that passes the
                // device type, name and profile read from the description.
                this.EnsureDevDescFilesAdded(codesysBuildable, comChannel);

                codesysService.Logout();

                // Handle writing in run request
                bool writeInRun = false;
                var propertyOwner = buildable as IPropertyOwner;
                if (propertyOwner != null)
                {
                    // The WriteInRun property is parsed as a boolean; unparseable text such as
                    // "yes" makes TryParse leave writeInRun false, while "True" gives true.
                    bool.TryParse(propertyOwner.GetPropertyValueOrDefault(
                        DeviceDescriptionProperties.WriteInRun,
                        DeviceDescriptionProperties.WriteInRun.DefaultValue), out writeInRun);
                }

                // Create or open project at specified path and include deviceFile
                if (fileService.Exists(projectFile))
                {
                    // Create is not applicable as the file already exists.
                    if (codesysService.IsProjectOpen(projectFile))
                    {
                        // Unsaved changes in an already open copy are saved before
                        // OpenProjectAdvanced runs on the same file.
                        if (codesysService.IsProjectDirty())
                        {
                            codesysService.SaveProject();
                        }
                    }

                    codesysService.OpenProjectAdvanced(CodeSysPluginHost.Device, projectFile, deviceType,
                        deviceName, deviceProfile, codesysBuildable.Device.CoDeSysCompilerVersion, writeInRun);
                }
                else
                {
                    // A new project goes in the project file's directory under its file name. Its
                    // language model is cleared only on this branch, not when an existing project
                    // is opened.
                    codesysService.CreateProject(codesysProjectPath, projectFileName, deviceType, deviceName, deviceProfile, codesysBuildable.Device.CoDeSysCompilerVersion, writeInRun);

                    codesysService.ClearLanguageModel();
                }

                // cleanup everything
                codesysService.Cleanup();

                EnsureLibrariesAdded(codesysBuildable.Device, comChannel);

                var devDescFiles = new List<DevDescFile>();
                // Besides the connections, this fills devDescFiles with the description files they
                // need. Those are imported after task configuration, with repeats removed by
                // DevDescFile equality.
                var allCodeSysConnections = this.GetAllCoDeSysConnections(connectionObjects, codesysBuildable, devDescFiles);

                codesysService.ConfigureTasks(allCodeSysConnections);

                this.EnsureDevDescFilesAdded(devDescFiles.Distinct(), comChannel);

				// Configure ethernet settings
				var connections = codesysService.SetConnections(allCodeSysConnections);

                // SetConnections returns key and GUID pairs; each key that matches a known
                // mappable gets its generated GUID stored, and unmatched keys are ignored.
                foreach (var connection in connections)
                {
                    if (this.CoDeSysMappables.TryGetValue(connection.Key, out var mappable))
                    {
                        mappable.GeneratedCoDeSysGuid = connection.Value;
                    }
                }

                var soundSystem = buildable as IDevicePortalObject;

                SolutionBuilder.SetSolutionData(this, soundSystem, "Codesys");

                // Import all parts in the solution.
                foreach (var part in this.solutionsService.GetReferencedSolutionParts(soundSystem).ToArray())
                {
                    // Only parts whose target is exactly "Codesys" are imported, matching the
                    // target passed to SetSolutionData above.
                    if (part.Target != "Codesys")
                    {
                        continue;
                    }

                    // Each part gets its own script object from the provider, and the cast assumes
                    // the provider returns a CoDeSysScriptObject.
                    var codesysScript = (CoDeSysScriptObject)this.scriptObjectProvider.Provide();

                    // the solution part is where the script looks for files to import
                    codesysScript.ScriptContext = part;
                    codesysScript.ImportFiles();

                    // any script actions present in the codesys script should used by the IDE
                    part.GeneratedScriptActions.AddRange(codesysScript.ScriptActions.OfType<ScriptActionInfo>());
                }

                var upiVariables = GetVariables(codesysBuildable as IHasVariables);

                // Only standard variables with a non-empty IO address take part in the input or
                // output check below.
                IEnumerable<StandardVariable> variables = upiVariables
                    .SelectMany(v => v.GetAllStandardVariables())
                    .Where(v => !string.IsNullOrEmpty(v.IOAddress));

                foreach (StandardVariable variable in variables)
                {
                    // The available IO pins are fetched again for every variable, and a pin
                    // matches only when its IOAddressPath equals the variable's address exactly.
                    IIOPin mappedIo = ioService.GetAvailableIOs((IPortalObject)codesysBuildable)
                        .FirstOrDefault(p => p.IOAddressPath == variable.IOAddress);

                    // A variable counts as input only when a matching pin exists and is an input;
                    // with no match it is treated as not input.
                    variable.IoIsInput = mappedIo != null && mappedIo.IsInput;
                }

                // Variables are declared in the GVL and mapped before the save, build and second
                // save, so the build sees both the declarations and the mappings.
                codesysService.DeclareVariablesInGVL(upiVariables);
                codesysService.DefineIOMappings(upiVariables, allCodeSysConnections);
                codesysService.SaveProject();
                codesysService.BuildProject(CodeSysPluginHost.Device);
                codesysService.SaveProject();

                // A successful build sets this to false
                codesysBuildable.IsCodesysBuildRequired = false;

                // Runs after the flag is cleared, so a failure here throws while the buildable is
                // already marked as built.
                codesysService.EnsureAllObjectsCommited();

                if (saveProject)
                {
                    // Closes only when the caller asked to save and no project was loaded in the
                    // channel before this build.
                    codesysService.CloseProject();
                }
            }
            catch (EndpointNotFoundException ex)
            {
                // Unreachable endpoint: the message names the product. This and the timeout case
                // keep the original exception as the inner exception.
                string message = string.Format(
                    PluginTexts.LocalizedString01,
                    PluginBrandTexts.CoDeSysProductName);

                logger.Error(
                    message,
                    ApiTexts.LogError,
                    ApiTexts.LogCaption);

                // Every handler aborts the channel before rethrowing, so the dispose in finally
                // acts on an already aborted channel.
                comChannel.Abort();
                throw new BuildPartException(message, ex);
            }
            catch (TimeoutException ex)
            {
                string message = string.Format(
                    PluginTexts.LocalizedString02,
                    PluginBrandTexts.CoDeSysProductName);

                logger.Error(
                    message,
                    ApiTexts.LogError,
                    ApiTexts.LogCaption);

                comChannel.Abort();
                throw new BuildPartException(message, ex);
            }
            catch (Exception ex)
            {
                // Any other failure, including a BuildPartException raised inside the try, is
                // rethrown as a new BuildPartException that carries the original message.
                this.logger.Error(
                    ex.Message,
                    ApiTexts.LogError,
                    ApiTexts.LogCaption);

                comChannel.Abort();
                throw new BuildPartException(ex.Message, ex);
            }
            finally
            {
                comChannel?.Dispose();
            }
		}

		#endregion
		#endregion
	}
}
