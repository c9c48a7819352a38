/*
 * Connects the plugin to external processes over duplex named-pipe WCF channels and drives the
 * projects loaded in them. Channel lookup checks candidate processes oldest first and reuses one
 * whose loaded project has the same full path. Failing that, it may take over the newest process's
 * channel or start a new process and retry connecting. Every connection attempt goes through
 * TryCreateCommunicationChannel, which disposes and replaces the one shared apiServiceChannel
 * field. Save, save-as and close walk the starter's running processes and act on dirty projects
 * that belong to the Warp project, while callbacks from the channels are marshalled to the WPF
 * dispatcher.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using Cinch;
using Neo.ApplicationFramework.AutomationExtensions.Automation;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Data;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Services;
using TelriRa.AutomationPortal.Api.AutoStart;
using TelriRa.AutomationPortal.Api.CommunicationChannel;
using TelriRa.AutomationPortal.Api.Plugin;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.CommonSystemServices.IO;
using TelriRa.Common.Messages;
using TelriRa.IxDeviceTypePlugin.Api;
using TelriRa.IxDeviceTypePlugin.Api.Texts;
using TelriRa.IxDeviceTypePlugin.Brand;
using TelriRa.IxDeviceTypePlugin.Private;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Logging;
using Portal.Api.Contract;
using LogLevel = TelriRa.Common.Messages.LogLevel;

namespace TelriRa.IxDeviceTypePlugin
{
    /// <inheritdoc cref="IIxApiService" />
    [Export(typeof(IIxApiService))]
    [Export(typeof(IApiCommunicationChannel))]
    // ReSharper disable once InconsistentNaming
    internal class IxApiService : IIxApiService, IDisposable, IProjectServiceCallback, IApiCommunicationChannel
    {
        /// <summary>
        /// Raised on the UI thread through SendOnCompleted whenever the external process reports a
        /// finished transfer through the callback contract.
        /// </summary>
        public event EventHandler<DeployResult> TransferCompleted;
        /// <summary>
        /// Process name searched by GetOpenIxCommunicationChannelFromPath, in place of
        /// IxPluginConstants.ProcessName.
        /// </summary>
        private const string OldIdentifier = "NeoIDE";
        private readonly IMessageService messageService;
        private readonly IMessageBoxService messageBoxService;
        private readonly IIxStartable ixStartable;
        private readonly IProjectPropertiesService projectPropertiesService;
        private readonly IDirectoryService directoryService;
        private readonly ILoggerFacade loggerFacade;

        /// <summary>
        /// Channel from the most recent connection attempt; it is disposed before each new attempt,
        /// set to null after a failed attempt while the starter reports running, and released by
        /// Dispose.
        /// </summary>
        private IIxApiCommunicationChannel apiServiceChannel;

        [ImportingConstructor]
        public IxApiService(IMessageService messageService, IMessageBoxService messageBoxService,
            IIxStartable ixStartable, IProjectPropertiesService projectPropertiesService,
            IDirectoryService directoryService, ILoggerFacade loggerFacade)
        {
            this.messageService = messageService;
            this.messageBoxService = messageBoxService;
            this.ixStartable = ixStartable;
            this.projectPropertiesService = projectPropertiesService;
            this.directoryService = directoryService;
            this.loggerFacade = loggerFacade;
        }

        /// <inheritdoc />
        public bool IsExternalProcessRunning => ixStartable.IsRunning;

        /// <inheritdoc />
        public IIxApiCommunicationChannel GetOpenIxApiCommunicationChannel() => apiServiceChannel;

        /// <inheritdoc />
        public IIxApiCommunicationChannel GetPluginCommunicationChannelFromPath(string fullPath, bool reuseIx, bool saveIx)
        {
            // Ordering by StartTime puts the oldest process first, so the fallback in
            // GetPluginCommunicationChannelByProjectPath ends on the newest one.
            var currentProcesses =
                Process.GetProcessesByName(IxPluginConstants.ProcessName)
                    .OrderBy(process => process.StartTime)
                    .ToArray();

            // With reuseIx true this can return a process that has a different project loaded,
            // after saving or closing that project.
            var communicationChannel = GetPluginCommunicationChannelByProjectPath(fullPath, currentProcesses, reuseIx, saveIx);
            if (communicationChannel != null)
                return communicationChannel;

            // A new process is started only when no existing process could be matched or reused; a
            // missing starter or a failed start yields null.
            if (ixStartable == null)
                return null;

            var startedProcess = ixStartable.Start();
            if (startedProcess == null)
                return null;

            var newProcess = Process.GetProcessById(startedProcess.Id);
            // Allows 50 retries after the first try, so while the process is running this waits up
            // to 51 attempts with 3-second pauses, about 150 seconds, for the new process to open
            // its pipe.
            return GetOpenIxApiCommunicationChannel(newProcess, 50);
        }

        /// <inheritdoc />
        public IIxApiCommunicationChannel GetOpenIxCommunicationChannelFromPath(string path)
        {
            var currentProcesses =
                Process.GetProcessesByName(OldIdentifier)
                    .OrderBy(process => process.StartTime)
                    .ToArray();

            // No reuse and no process start here, so the result is null unless a process of that
            // name already has this project loaded.
            return GetPluginCommunicationChannelByProjectPath(path, currentProcesses, false, false);
        }

        /// <summary>
        /// Each loop pass overwrites communicationChannel, so after the loop it holds the channel
        /// of the last, newest process, or null if that one could not be connected even when
        /// earlier ones could.
        /// </summary>
        private IIxApiCommunicationChannel GetPluginCommunicationChannelByProjectPath(string projectPath, Process[] processesFoundToCheck, bool reuseIx, bool saveIx)
        {
            IIxApiCommunicationChannel communicationChannel = null;
            foreach (var process in processesFoundToCheck)
            {
                communicationChannel = GetOpenIxApiCommunicationChannel(process);

                // A process that cannot be connected or has no loaded project is skipped.
                var loadedProject = communicationChannel?.Service.GetLoadedProject();
                // Comparing Path.GetFullPath results makes relative and dotted forms of the same
                // location match, but the string comparison is case-sensitive.
                if (loadedProject != null 
                    && !string.IsNullOrEmpty(projectPath) 
                    && !string.IsNullOrEmpty(loadedProject.ProjectPath) 
                    && Path.GetFullPath(projectPath) == Path.GetFullPath(loadedProject.ProjectPath))
                    return communicationChannel;
            }

            // Fallback reuse of the newest process's channel; saveIx decides whether its current
            // project is saved or closed before handing the channel back.
            if (communicationChannel != null && processesFoundToCheck.Length != 0 && reuseIx)
            {
                if (saveIx)
                    communicationChannel.Service.Save();
                else
                    communicationChannel.Service.CloseProject();

                return communicationChannel;
            }

            return null;
        }

        /// <summary>
        /// Gets a communication channel with the given IX Developer process and reports why none could be created.
        /// </summary>
        public IIxApiCommunicationChannel GetOpenIxApiCommunicationChannel(Process process, int maxAttemptsCount = 0)
        {
            // The default maxAttemptsCount of 0 means exactly one connection try.
            var communicationChannel = TryCreateCommunicationChannel(process, maxAttemptsCount);
            if (communicationChannel != null)
                return communicationChannel;

            // After a failure the message depends on the starter's state: still running gives an
            // error, a user-cancelled start gives a warning, anything else a not-running warning.
            // This can follow the warning TryCreateCommunicationChannel already posted.
            if (ixStartable.IsRunning)
            {
                var message = PluginTexts.CreateCommunicationChannelMessage + PluginBrandTexts.IxDeveloperName + PluginTexts.CreateCommunicationChannelMessagePart2;
                messageService.AddMessage(IxPluginConstants.PluginMessageSenderId, message, LogLevel.Error);
                return null;
            }

            if (ixStartable.ExitCode == ProcessExitCode.UserCancelledIxStart)
            {
                var message = PluginTexts.CreateCommunicationChannelFailedInIxMessage + PluginBrandTexts.IxDeveloperName + PluginTexts.CreateCommunicationChannelFailedInIxMessagePart2;
                messageService.AddMessage(IxPluginConstants.PluginMessageSenderId, message, LogLevel.Warning);
                return null;
            }

            var notRunningMessage = PluginBrandTexts.IxDeveloperName + PluginTexts.CreateCommunicationChannelFailed;
            messageService.AddMessage(IxPluginConstants.PluginMessageSenderId, notRunningMessage, LogLevel.Warning);
            return null;
        }

        private IIxApiCommunicationChannel TryCreateCommunicationChannel(Process process, int maxAttemptsCount)
        {
            // The pipe name is derived from the target process's name and id, so each process has
            // its own pipe.
            var messagePipeName = PipeNames.GetPortalPipeName(process.ProcessName, process.Id);
            var connected = false;

            int nbAttempt = 0;
            // The loop runs at most maxAttemptsCount + 1 times. With 2, failures at attempts 0 and
            // 1 each sleep 3 seconds; after the third failure nbAttempt is 3, no sleep happens and
            // the final warning is posted.
            while (!connected && nbAttempt <= maxAttemptsCount)
            {
                try
                {
                    // The previous channel is disposed first, so a channel returned by an earlier
                    // call is no longer usable once any new lookup starts.
                    apiServiceChannel?.Dispose();
                    apiServiceChannel = new IxApiCommunicationChannel(process.Id, messagePipeName,
                        new InstanceContext(this));

                    // Clear the prefix allowing the user to use variables with a customized prefix like "(LOCAL2"
                    apiServiceChannel.Service.SetNamingPrefix(string.Empty);
                    // SetNamingPrefix is inside the try, so a failure there also counts as a
                    // failed attempt.
                    connected = true;
                }
                catch (Exception)
                {
                    // If the starter no longer reports a running process, retrying is pointless
                    // and null is returned without a message here; the caller reports it.
                    if (ixStartable.IsRunning)
                    {
                        // The informational message is posted once, on the first failure only.
                        if (nbAttempt == 0)
                        {
                            string message = PluginTexts.CreateCommunicationChannelErrorFormatDescription1 + PluginBrandTexts.IxDeveloperName +
                                             PluginTexts.CreateCommunicationChannelErrorFormatDescription2;
                            messageService.AddMessage(PluginTexts.CreateCommunicationChannelErrorMessage, message, LogLevel.Information);
                        }

                        nbAttempt++;
                        apiServiceChannel?.Dispose();
                        apiServiceChannel = null;

                        if (nbAttempt <= maxAttemptsCount)
                        {
                            // Blocks the calling thread for each pause, including the UI thread
                            // when called from there.
                            System.Threading.Thread.Sleep(3000);
                            // Depending on the size of the project this may require some time
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            // Reaching here without connecting means every attempt failed while the process was
            // running, because the not-running case returns early.
            if (!connected && nbAttempt > maxAttemptsCount)
            {
                var message = PluginBrandTexts.IxDeveloperName + PluginTexts.CreateCommunicationChannelError;
                messageService.AddMessage(PluginTexts.CreateCommunicationChannelErrorMessage, message, LogLevel.Warning);
            }

            // Null after exhausted retries, otherwise the newly connected channel.
            return apiServiceChannel;
        }

        /// <inheritdoc />
        public bool IsSaveRequiredInOpenProjects()
        {
            var processes = ixStartable.RunningProcesses;

            for (int i = 0; i < processes.Length; i++)
            {
                var process = processes[i];
                // Each lookup replaces the shared channel, so the client from the previous
                // iteration is disposed at this point.
                var client = GetOpenIxApiCommunicationChannel(Process.GetProcessById(process.Id));
                if (client == null)
                    continue;

                if (!client.Service.IsProjectDirty())
                    continue;
                // Passing null as projectPath asks the properties service without a specific Warp
                // project path.
                if (!IsExternalProjectPartOfWarpProject(client, null))
                    continue;

                // Stops at the first process with a dirty project that belongs to the Warp
                // project.
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public async Task SaveOpenProjectAsync()
        {
            var processes = ixStartable.RunningProcesses;

            for (int i = 0; i < processes.Length; i++)
            {
                var process = processes[i];
                var client = GetOpenIxApiCommunicationChannel(Process.GetProcessById(process.Id));
                if (client == null)
                    continue;

                if (!client.Service.IsProjectDirty())
                    continue;

                if (!IsExternalProjectPartOfWarpProject(client))
                    continue;

                // Save runs on the thread pool, but processes are still saved one after another
                // because each await completes before the next iteration.
                await Task.Run(client.Service.Save);
            }
        }

        // ReSharper disable once InconsistentNaming
        public async Task SaveOpenProjectAsAsync(string oldProjectPath, string newProjectPath)
        {
            var processes = ixStartable.RunningProcesses;

            for (int i = 0; i < processes.Length; i++)
            {
                var process = processes[i];
                var client = GetOpenIxApiCommunicationChannel(Process.GetProcessById(process.Id));
                if (client == null)
                    continue;

                if (!client.Service.IsProjectDirty())
                    continue;

                if (!IsExternalProjectPartOfWarpProject(client, oldProjectPath))
                    continue;

                try
                {
                    string projectPath = client.Service.GetLoadedProject().ProjectPath;
                    // Maps the external project into the new location by text replacement of every
                    // occurrence: with old "C:\Old", new "C:\New" and "C:\Old\Ix\p.ext", the
                    // result is "C:\New\Ix\p.ext".
                    string newExternalProjectPath = projectPath.Replace(oldProjectPath, newProjectPath);
                    string externalProjectDirectory = Path.GetDirectoryName(newExternalProjectPath);
                    // The project is saved into a temporary directory obtained for the target
                    // directory, then copied over into the target directory.
                    string tmpDirectory = directoryService.GetTemporaryDirectory(externalProjectDirectory);
                    string temporaryPath = Path.Combine(tmpDirectory, Path.GetFileName(newExternalProjectPath));

                    // Silent mode is switched for the save-as and set back to (true, true) after
                    // the copy and cleanup succeed.
                    client.Service.SetSilentMode(false, true);
                    await Task.Run(() => { return client.Service.SaveAs(temporaryPath); });
                    // The project is closed before its saved files are copied out of the temporary
                    // location.
                    await Task.Run(client.Service.CloseProject);

                    await directoryService.CopyAsync(tmpDirectory, externalProjectDirectory);

                    // Deletes the parent directory of tmpDirectory, not tmpDirectory alone.
                    directoryService.Delete(Path.GetDirectoryName(tmpDirectory));
                    client.Service.SetSilentMode(true, true);
                }
                catch (Exception ex)
                {
                    // A failure is logged and shown for that process only; the loop goes on with
                    // the next process.
                    loggerFacade.Error(PluginTexts.SaveProjectAsFailedMessage, ex, "IxApiService.SaveOpenProjectAsAsync",
                        "Project Handling");

                    messageService.AddMessage(PluginTexts.SaveProjectAsFailedMessage, LogLevel.Error);
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        public async Task CloseOpenProjectAsync()
        {
            var processes = ixStartable.RunningProcesses;

            for (int i = 0; i < processes.Length; i++)
            {
                var process = processes[i];
                var client = GetOpenIxApiCommunicationChannel(Process.GetProcessById(process.Id));
                if (client == null)
                    continue;

                // Silent mode is turned off while the user may be prompted and the project is
                // closed, then set to (true, true) again.
                client.Service.SetSilentMode(false, false);

                if (client.Service.IsProjectDirty() && IsExternalProjectPartOfWarpProject(client))
                {
                    var promptTitle = string.Format(PluginTexts.UnsavedChangesYesNoMessageFormat, PluginBrandTexts.IxDeveloperName);
                    // Answering Yes saves before closing; any other answer closes without saving.
                    if (messageBoxService.ShowYesNo(promptTitle, CustomDialogIcons.Question) == CustomDialogResults.Yes)
                        await Task.Run(client.Service.Save);
                }

                // Every connected process has its project closed, whether or not it was dirty or
                // part of the Warp project.
                await Task.Run(client.Service.CloseProject);
                client.Service.SetSilentMode(true, true);
            }
        }

        private void SendOnCompleted(bool success, string message)
        {
            // Channel callbacks can arrive off the UI thread; the call is re-posted asynchronously
            // to the dispatcher and handled there.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => SendOnCompleted(success, message)));
                return;
            }

            // Without subscribers the result is dropped.
            if (TransferCompleted == null)
                return;
            TransferCompleted(this, new DeployResult()
            {
                Success = success,
                Message = message
            });
        }

        /// <summary>
        /// Invoked by the external process, because the channel is created with
        /// InstanceContext(this) as its callback target.
        /// </summary>
        void IProjectServiceCallback.OnTransferCompleted(bool success, string message)
        {
            SendOnCompleted(success, message);
        }

        /// <summary>
        /// Shows a progress message in the messages window, or logs it when it is not to be shown there.
        /// </summary>
        /// <param name="logMessage"></param>
        /// <param name="showInMessagesWindow"></param>
        public void ProgressMessage(LogMessage logMessage, bool showInMessagesWindow = true)
        {
            // Same dispatcher marshalling as SendOnCompleted, re-posting this method with its own
            // arguments.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(
                    new Action<LogMessage, bool>(ProgressMessage), logMessage, showInMessagesWindow);
                return;
            }

            if (showInMessagesWindow)
            {
                // Maps the log level by its name into the local LogLevel enum; Enum.Parse throws
                // ArgumentException for a name the local enum lacks.
                messageService.AddMessage(IxPluginConstants.PluginMessageSenderId, logMessage.Message,
                    (LogLevel)Enum.Parse(typeof(LogLevel), logMessage.LogLevel.ToString()));
            }
            else
            {
                loggerFacade.Debug(string.Format("LogLevel: {0}  Message: {1}  ", logMessage.LogLevel, logMessage.Message),
                    "ComHandler::LoadProjectCarousel", "Project Handling");
            }
        }

        /// <summary>
        /// Gets a communication channel with an external IX Developer process.
        /// </summary>
        /// <typeparam name="TCommunicationApi"></typeparam>
        /// <param name="processId"></param>
        /// <returns></returns>
        public ICommunicationChannel<TCommunicationApi> GetService<TCommunicationApi>(int processId)
        {
            var channelFactory =
                new ChannelFactory<TCommunicationApi>(new NetNamedPipeBinding(),
                                                      new EndpointAddress($"net.pipe://{processId}.{processId}/mt_{typeof(TCommunicationApi).Name}"));
            var channel = channelFactory.CreateChannel();
            // The raw WCF proxy is wrapped together with the process id for the caller.
            return new GenericInterProcessCommunicationChannel<TCommunicationApi>(processId, channel);

        }

        private bool IsExternalProjectPartOfWarpProject(IIxApiCommunicationChannel communicationChannel, string projectPath = null)
        {
            // Directory must be set
            // but for the sake of the current project path it is not important that it is an existing (or valid) path
            var projectDirectory =  Path.GetDirectoryName(communicationChannel.Service.GetLoadedProject().ProjectPath);
            // Path.GetDirectoryName yields null or empty for an empty or root path, and such a
            // project counts as not part of the Warp project.
            if (string.IsNullOrEmpty(projectDirectory))
                return false;

            // projectPath is passed through unchanged, so callers may pass null.
            return projectPropertiesService.ExternalProjectIsPartOfWarpProject(projectDirectory, projectPath);
        }

        #region IDisposable

        /// <inheritdoc />
        public void Dispose()
        {
            // Standard dispose pattern; there is no finalizer, so SuppressFinalize changes nothing
            // here.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        protected virtual void Dispose(bool disposing)
        {
            // Only the shared channel is owned and released; injected services are left to their
            // own owners.
            if (disposing)
            {
                apiServiceChannel?.Dispose();
            }
        }

        #endregion
    }
}
