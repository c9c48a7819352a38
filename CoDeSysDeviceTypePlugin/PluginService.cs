/*
 * Connects the portal to running instances of an external IDE over named-pipe duplex channels and
 * drives their projects: finding, starting, saving, saving under a new location and closing them.
 * Each instance's pipe name comes from PipeNames.GetPortalPipeName with its process name and id.
 * InitializeChannel makes the raw connection attempts, and the public
 * GetPluginCommunicationChannel overloads add a retry dialog and remember the last good channel
 * and pipe for GetOpenPluginCommunicationChannel. The service is also the callback object of every
 * channel it creates, so scan results and progress reports arrive here and are raised as events on
 * the UI dispatcher thread or added to the message service. Project-wide operations walk the
 * startable's running processes one at a time and use IsPartOfCoDeSysProject to act only on
 * projects under the current project.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TelriRa.AutomationPortal.Api.AutoStart;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Plugin;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.Common.Messages;
using TelriRa.CommonSystemServices;
using TelriRa.CommonSystemServices.IO;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Texts;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysDeviceTypePlugin.Brand;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using Portal.Api.Contract;
using LogLevel = TelriRa.Common.Messages.LogLevel;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
    /// <summary>
    /// Exported under both IApiCommunicationChannel and IPluginService, so either contract resolves
    /// to this type; it also implements the duplex callback interface that channels call back into.
    /// </summary>
    [Export(typeof(IApiCommunicationChannel))]
    [Export(typeof(IPluginService))]
    public class PluginService : IPluginService, IPortalApplicationServiceCallback, IApiCommunicationChannel
    {
        private readonly IMessageService messageService;
        private readonly IMessageBoxService messageBoxService;
        private readonly IStartable startable;
        private readonly IProjectPropertiesService projectPropertiesService;
        private readonly IDirectoryService directoryService;
        private readonly ILoggerFacade loggerFacade;
        /// <summary>
        /// Backing delegate of ScanNetworkDeviceDetected, updated only through the lock-free
        /// accessors below and read once per raise so a concurrent unsubscribe cannot null it
        /// mid-call.
        /// </summary>
        private EventHandler<ScannedNetworkDeviceEventArgs> scanNetworkDeviceDetectedEvent;
        private EventHandler<EventArgs> scanNetworkCompletedEvent;

        /// <summary>
        /// The channel most recently returned by a successful
        /// GetPluginCommunicationChannel(startable, pipe, ...) call, kept with its pipe name so
        /// GetOpenPluginCommunicationChannel can reconnect to the same instance.
        /// </summary>
        private IPluginCommunicationChannel pluginCommunicationChannel;
        private string pluginCommunicationPipe;

        #region Constructors
        /// <summary>
        /// Constructor the composition container uses; it takes the specialised startable, and the
        /// second constructor accepts any IStartable for callers building the service by hand.
        /// </summary>
        [ImportingConstructor]
        public PluginService(IMessageService messageService, IMessageBoxService messageBoxService, ICoDeSysStartable codesysStartable, IProjectPropertiesService projectPropertiesService, IDirectoryService directoryService, ILoggerFacade loggerFacade)
        {
            this.messageService = messageService;
            this.startable = codesysStartable;
            this.projectPropertiesService = projectPropertiesService;
            this.loggerFacade = loggerFacade;
            this.messageBoxService = messageBoxService;
            this.directoryService = directoryService;
        }

        public bool IsExternalProcessRunning
        {
            // True only while the startable reports its process as running; nothing here checks
            // whether a channel is connected.
            get { return startable.IsRunning; }
        }
        #endregion
        #region Constructor

        public PluginService(IMessageService messageService, IMessageBoxService messageBoxService, IStartable startable,
            IProjectPropertiesService projectPropertiesService, IDirectoryService directoryService, ILoggerFacade loggerFacade)
        {
            this.messageService = messageService;
            this.startable = startable;
            this.messageBoxService = messageBoxService;
            this.projectPropertiesService = projectPropertiesService;
            this.directoryService = directoryService;
            this.loggerFacade = loggerFacade;
        }
        #endregion

        /// <summary>
        /// Get an active communication channel to a running CoDeSys instance matching both processid and pipename
        /// </summary>
        /// <param name="maxRetries">Number of connect retries</param>
        public IPluginCommunicationChannel GetPluginCommunicationChannel(IStartable startable, int maxRetries = 15, bool silent = false)
        {
            // Looks up processes by the name the resource cache returns and tries them in process
            // order; the first instance that answers wins. With maxRetries above zero every
            // instance that fails can show its own retry dialog before the next one is tried.
            var processes = Process.GetProcessesByName(ResourceStringCache.GetResourceString(16951));
            for (int i = 0; i < processes.Length; i++)
            {
                var pluginCommunicationChannel = this.GetPluginCommunicationChannel(startable, PipeNames.GetPortalPipeName(processes[i].ProcessName, processes[i].Id), maxRetries, silent);
                if (pluginCommunicationChannel != null)
                    return pluginCommunicationChannel;
            }

            return null;
        }

        /// <summary>
        /// Get an active communication channel to a running CoDeSys instance matching both processid and pipename
        /// </summary>
        /// <param name="pipe">PipeName should be in the form Portal.PluginService[_processname_processId] e.g. Portal.PluginService_Portal_5624</param>
        /// <param name="maxRetries">Number of connect retries</param>
        public IPluginCommunicationChannel GetPluginCommunicationChannel(IStartable startable, string pipe, int maxRetries = 15, bool silent = false)
        {
            // Stays None when no dialog is shown (for example maxRetries 0), so a failed silent
            // attempt breaks out and returns null without the warning.
            CustomDialogResults result = CustomDialogResults.None;
            IPluginCommunicationChannel pluginCommunicationChannel;
            while (true)
            {
                // Each pass makes up to maxRetries + 1 attempts; answering Yes to the dialog
                // starts a whole new round of attempts.
                pluginCommunicationChannel = InitializeChannel(startable, pipe, maxRetries, silent);

                if (pluginCommunicationChannel == null && maxRetries > 0)
                {
                    result = messageBoxService.ShowYesNo(ResourceStringCache.GetResourceString(16959) + startable.BrandedName + ResourceStringCache.GetResourceString(16902),
                        CustomDialogIcons.Question);
                }

                if (pluginCommunicationChannel == null && result == CustomDialogResults.Yes)
                {
                    continue;
                }

                // Reached only after the user declined to retry, so the warning records that no
                // connection was made.
                if (result == CustomDialogResults.No)
                {
                    messageService.AddMessage(ResourceStringCache.GetResourceString(16983),
                        ResourceStringCache.GetResourceString(16989) +
                        startable.BrandedName + ResourceStringCache.GetResourceString(19892), LogLevel.Warning);
                }

                break;
            }

            // Only a successful connection replaces the remembered channel and pipe; a failure
            // leaves the previous ones in place.
            if (pluginCommunicationChannel != null)
            {
                this.pluginCommunicationChannel = pluginCommunicationChannel;
                this.pluginCommunicationPipe = pipe;
            }

            return pluginCommunicationChannel;
        }

        private IPluginCommunicationChannel InitializeChannel(IStartable startable, string pipe, int maxRetries, bool silent)
        {
            // Tries to connect up to maxRetries + 1 times, waiting 3 seconds between failed
            // attempts, so 15 retries means 16 attempts and at most 45 seconds of sleeping;
            // returns null if all fail.
            bool isConnectionSucceeded = false;
            IPluginCommunicationChannel channel = null;
            for (int i = 0; !isConnectionSucceeded && i <= maxRetries; i++)
            {
                try
                {
                    channel = CreateChannel(pipe);
                    // A real call over the new channel, so a missing or unresponsive listener
                    // throws here and counts as a failed attempt rather than handing back a dead
                    // channel.
                    channel.Service.SetNamingPrefix("");
                    isConnectionSucceeded = true;
                }
                catch (Exception)
                {
                    // Only the first failure is reported, and only when not silent, so one
                    // connection round adds at most one error message.
                    if (i == 0 && silent == false)
                    {
                        var msg = ResourceStringCache.GetResourceString(19873) + startable.BrandedName + ResourceStringCache.GetResourceString(19884);
                        messageService.AddMessage(ResourceStringCache.GetResourceString(19867), msg, LogLevel.Error);
                    }

                    channel = null;

                    // No sleep after the last attempt, so maxRetries 0 means a single attempt with
                    // no delay.
                    if (i < maxRetries)
                        Thread.Sleep(3000);
                }

            }

            return channel;
        }

        /// <summary>
        /// Opens the duplex channel to the plug-in inside CODESYS that listens on the pipe.
        /// </summary>
        protected virtual IPluginCommunicationChannel CreateChannel(string pipe) => new PluginCommunicationChannel(pipe, new InstanceContext(this));

        /// <summary>
        /// Returns the remembered channel, replacing it with a fresh channel on the same pipe when
        /// it is a communication object that is Closed or Faulted. A null channel stays null, and
        /// the replacement is made with a single CreateChannel call without retries or the
        /// naming-prefix call.
        /// </summary>
        public IPluginCommunicationChannel GetOpenPluginCommunicationChannel()
        {
            // The last channel may have been disposed by its caller: connect anew to the same instance.
            if (this.pluginCommunicationChannel is ICommunicationObject { State: CommunicationState.Closed or CommunicationState.Faulted })
                this.pluginCommunicationChannel = CreateChannel(this.pluginCommunicationPipe);
            return this.pluginCommunicationChannel;
        }

        /// <summary>
        /// Callback invoked by the channel for each device a network scan finds; wraps the raw
        /// values and raises the event on the UI thread.
        /// </summary>
        public void OnScanNetworkDeviceDetected(string name, string ipAddress, string vendorName)
        {
            this.OnScanNetworkDeviceDetected(new CoDeSysScannedNetworkDevice(name, ipAddress, vendorName));
        }


        /// <summary>
        /// Callback invoked by the channel when the network scan ends.
        /// </summary>
        public void OnScanCompleted()
        {
            this.OnScanNetworkCompleted();
        }

        void OnScanNetworkDeviceDetected(IScannedNetworkDevice scannedNetworkDevice)
        {
            // Callbacks arrive on a channel thread; subscribers are reached only on the WPF
            // dispatcher thread, so the call re-posts itself asynchronously and raises the event
            // on that second pass.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke((Action<IScannedNetworkDevice>)OnScanNetworkDeviceDetected, scannedNetworkDevice);
            }
            else
            {
                // Copying the delegate first means a subscriber removed between the null check and
                // the call cannot cause a null invocation.
                EventHandler<ScannedNetworkDeviceEventArgs> handler = scanNetworkDeviceDetectedEvent;
                if (handler != null)
                {
                    handler(this, new ScannedNetworkDeviceEventArgs(scannedNetworkDevice));
                }
            }
        }

        void OnScanNetworkCompleted()
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke((System.Action)OnScanNetworkCompleted);
            }
            else
            {

                scanNetworkCompletedEvent.Fire(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Subscribes and unsubscribes without a lock: the combined delegate is swapped in only if
        /// the field still holds the value that was read, and the loop repeats when another thread
        /// changed it in between.
        /// </summary>
        public event EventHandler<ScannedNetworkDeviceEventArgs> ScanNetworkDeviceDetected
        {
            add
            {
                EventHandler<ScannedNetworkDeviceEventArgs> handler = this.scanNetworkDeviceDetectedEvent;
                EventHandler<ScannedNetworkDeviceEventArgs> comparedHandler;

                do
                {
                    comparedHandler = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref this.scanNetworkDeviceDetectedEvent, comparedHandler + value, comparedHandler);
                } while (handler != comparedHandler);
            }
            remove
            {
                EventHandler<ScannedNetworkDeviceEventArgs> handler = this.scanNetworkDeviceDetectedEvent;
                EventHandler<ScannedNetworkDeviceEventArgs> comparedHandler;

                do
                {
                    comparedHandler = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref this.scanNetworkDeviceDetectedEvent, comparedHandler - value, comparedHandler);
                } while (handler != comparedHandler);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern as ScanNetworkDeviceDetected, so concurrent subscriptions
        /// from several threads are never lost.
        /// </summary>
        public event EventHandler<EventArgs> ScanNetworkCompleted
        {
            add
            {
                EventHandler<EventArgs> handler = this.scanNetworkCompletedEvent;
                EventHandler<EventArgs> comparedHandler;

                do
                {
                    comparedHandler = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref this.scanNetworkCompletedEvent, comparedHandler + value, comparedHandler);
                } while (handler != comparedHandler);
            }
            remove
            {

                EventHandler<EventArgs> handler = this.scanNetworkCompletedEvent;
                EventHandler<EventArgs> comparedHandler;

                do
                {
                    comparedHandler = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref this.scanNetworkCompletedEvent, comparedHandler - value, comparedHandler);
                } while (handler != comparedHandler);
            }
        }

        /// <summary>
        /// Callback through which the connected instance reports progress; each report becomes a
        /// portal message under a fixed resource title, with its level converted.
        /// </summary>
        public virtual void ProgressMessage(LogMessage logMessage)
        {
            this.messageService.AddMessage(ResourceStringCache.GetResourceString(19843), logMessage.Message, ToMessageLevel(logMessage.LogLevel));
        }

        /// <summary>
        /// The message level of a level that CODESYS reports (the two enums number Success differently).
        /// </summary>
        protected static LogLevel ToMessageLevel(TelriRa.CoDeSysPlugin.Contract.LogLevel level) =>
            level == TelriRa.CoDeSysPlugin.Contract.LogLevel.Success ? LogLevel.Success : (LogLevel)(int)level;

        /// <summary>
        /// Opens the CoDeSys project file from the path if specified and returns an communication channel connected to the instance of CoDeSys.
        /// Pick an already open CoDeSys instance with the project open if it is already open in one of them.
        /// </summary>
        /// <param name="path">full path to CoDeSys project file (*.project)</param>
        /// <param name="reuseCodesys">Reuse an already open instance of CoDeSys</param>
        /// <param name="saveCodesys">Save changes to CoDeSys project when closing connection</param>
        public IPluginCommunicationChannel GetPluginCommunicationChannelFromPath(string path, bool reuseCodesys, bool saveCodesys)
        {
            // First looks for an instance that already has the project open, or reuses the first
            // running instance if allowed; only when both fail does it start a new instance.
            var channel = GetPluginCommunicationChannelFromPath(this.startable, path,
                this.startable.RunningProcesses, reuseCodesys, saveCodesys);

            if (channel != null)
                return channel;
            if (this.startable == null)
                return null;

            // Start returns an object whose Id is used to fetch the system process, whose name and
            // id make up the new instance's pipe name.
            Process processById = Process.GetProcessById(startable.Start(StartOptions.ShowWindow).Id);
            var pipeName = PipeNames.GetPortalPipeName(processById.ProcessName, processById.Id);
            // A freshly started instance needs time to open its pipe, hence 50 retries: up to 51
            // attempts and 150 seconds of waiting before the retry dialog appears.
            return GetPluginCommunicationChannel(startable, pipeName, maxRetries: 50);
        }

        /// <summary>
        /// Returns a channel only when a running instance already has this exact project open; it
        /// never reuses another instance or starts one.
        /// </summary>
        public IPluginCommunicationChannel GetOpenPluginCommunicationChannelFromPath(string path)
        {
            return this.GetPluginCommunicationChannelFromPath(this.startable, path,
                this.startable.RunningProcesses, false, false);
        }

        IPluginCommunicationChannel GetPluginCommunicationChannelFromPath(IStartable startable, string projectPath,
            IList<IProcess> processes, bool reuseRunningCodesys, bool saveProject)
        {
            // Holds the channel of the last process tried, and the reuse step below depends on
            // that last connection having succeeded.
            IPluginCommunicationChannel channel = null;

            //First see if one is already open that matches the path
            foreach (var p in processes)
            {
                var pipeName = PipeNames.GetPortalPipeName(p.ProcessName, p.Id);
                // Zero retries and silent: one attempt per instance, with no dialog or message,
                // and each success also becomes the remembered channel.
                channel = GetPluginCommunicationChannel(startable, pipeName, 0, true);
                string pathToOpenProject = string.Empty;
                if (channel != null)
                    pathToOpenProject = channel.Service.GetProjectPath();

                // Paths are normalised before an ordinal, case-sensitive string comparison, so
                // "C:\a\..\p.project" matches "C:\p.project" but a different letter case does not;
                // an empty project path never matches.
                if (!string.IsNullOrEmpty(projectPath) && !string.IsNullOrEmpty(pathToOpenProject) &&
                    Path.GetFullPath(projectPath) == Path.GetFullPath(pathToOpenProject))
                {
                    return channel;
                }
            }

            //none found, reuse the first running instance if allowed
            if (channel != null && processes.Count > 0 && reuseRunningCodesys)
            {
                // Reuse always connects to the first process in the list, with up to 15 retries
                // and the retry dialog, even though the check above looked at the last one.
                var portalPipeName = PipeNames.GetPortalPipeName(processes.First().ProcessName, processes.First().Id);
                var reusedChannel = GetPluginCommunicationChannel(startable, portalPipeName, maxRetries: 15);// try to connect to the CoDeSys process for 15 retries
                if (reusedChannel == null)
                    return null;

                // The reused instance must drop its current project before taking the new one:
                // without saveProject the project is closed, otherwise it is only saved and left
                // open.
                if (!saveProject)
                {
                    reusedChannel.Service.CloseProject();
                }
                else
                {
                    reusedChannel.Service.SaveProject();
                }

                return reusedChannel;
            }

            //none found
            return null;
        }

        /// <summary>
        /// Check if any open CoDeSys instance is having an open project with save required.
        /// </summary>
        public bool IsSaveRequiredInOpenProjects()
        {
            // Returns at the first instance whose project is both modified and under the current
            // project; instances that fail to connect are skipped after one attempt and an error
            // message.
            var processes = this.startable.RunningProcesses;

            for (var i = 0; i < processes.Length; i++)
            {
                var pipeName = PipeNames.GetPortalPipeName(processes[i].ProcessName, processes[i].Id);
                // Calls InitializeChannel directly, so there is no retry dialog and the remembered
                // channel is left unchanged.
                var channel = InitializeChannel(startable, pipeName,
                    0, false);
                if (channel == null)
                    continue;

                // Project has no unsaved changes, continue.
                if (!channel.Service.IsProjectDirty())
                    continue;

                // Channel is connected to a project which is not part of the current project, continue.
                if (!IsPartOfCoDeSysProject(channel))
                    continue;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Save any modified CoDeSys project that is part of the current project
        /// </summary>
        public async Task SaveOpenProjectAsync()
        {
            // Saves each qualifying project on the thread pool, one instance after another; an
            // exception from any call ends the loop and faults the returned task.
            var processes = this.startable.RunningProcesses;

            foreach (var process in processes)
            {
                IPluginCommunicationChannel channel = InitializeChannel(startable, PipeNames.GetPortalPipeName(process.ProcessName, process.Id), 0, false);
                if (channel == null)
                    continue;

                // Project has no unsaved changes, continue.
                if (!channel.Service.IsProjectDirty())
                    continue;

                // Channel is connected to a project which is not part of the current project, continue.
                if (!IsPartOfCoDeSysProject(channel))
                    continue;

                await Task.Run(() => channel.Service.SaveProject());
            }
        }

        /// <summary>
        /// Save any modified CoDeSys project within current WarP IDE project to the new project location
        /// </summary>
        public async Task SaveOpenProjectAsAsync(string oldProjectPath, string newProjectPath)
        {
            // Moves each modified project under the old project path to the matching place under
            // the new one by saving it into a temporary directory first and copying that directory
            // to the target.
            var processes = this.startable.RunningProcesses;

            foreach (var process in processes)
            {
                IPluginCommunicationChannel channel = InitializeChannel(startable, PipeNames.GetPortalPipeName(process.ProcessName, process.Id), 0, false);
                if (channel == null)
                    continue;

                // Project has no unsaved changes, continue.
                if (!channel.Service.IsProjectDirty())
                    continue;

                // Channel is connected to a project which is not part of the old project, continue.
                if (!IsPartOfCoDeSysProject(channel, oldProjectPath))
                    continue;

                try
                {
                    // Errors from these steps are logged and reported per instance, and the loop
                    // goes on with the next instance.
                    var oldCodesysProjectPath = channel.Service.GetProjectPath();

                    // Ordinal, case-sensitive replacement of every occurrence: with old
                    // "C:\Work\A" and new "D:\B", "C:\Work\A\Plc\x.project" becomes
                    // "D:\B\Plc\x.project", so the target directory is "D:\B\Plc".
                    var targetCodesysProjectPath = oldCodesysProjectPath.Replace(oldProjectPath, newProjectPath);

                    var targetDirectory = Path.GetDirectoryName(targetCodesysProjectPath);

                    var tempDirectory = this.directoryService.GetTemporaryDirectory(targetDirectory);

                    var newCodesysProjectPath = Path.Combine(tempDirectory, Path.GetFileName(oldCodesysProjectPath));

                    // Saved into the temporary directory under its original file name; the project
                    // is closed before copying so the copied files are no longer held by the
                    // instance.
                    await Task.Run(() => channel.Service.SaveProjectAs(newCodesysProjectPath));

                    await Task.Run(() => channel.Service.CloseProject());

                    await this.directoryService.CopyAsync(tempDirectory, targetDirectory);

                    // Removes the parent of the temporary directory, not the temporary directory
                    // itself.
                    this.directoryService.Delete(Path.GetDirectoryName(tempDirectory));
                }
                catch (Exception ex)
                {
                    this.loggerFacade.Error(PluginTexts.LocalizedString13, ex, ResourceStringCache.GetResourceString(19851), ResourceStringCache.GetResourceString(19748));
                    this.messageService.AddMessage(PluginTexts.LocalizedString13, LogLevel.Error);
                }
            }
        }
        
        /// <summary>
        /// Close any open CoDeSys project
        /// </summary>
        public async Task CloseOpenProjectAsync()
        {
            // Closes the project in every instance that answers a single silent attempt; the user
            // is asked about saving only when a project is modified and lies outside the current
            // project.
            var processes = this.startable.RunningProcesses;

            foreach (var process in processes)
            {
                IPluginCommunicationChannel channel = InitializeChannel(startable, PipeNames.GetPortalPipeName(process.ProcessName, process.Id), 0, true);
                if (channel == null)
                    continue;

                // Ask to save a modified project which is not part of the current project.
                if (channel.Service.IsProjectDirty() && !IsPartOfCoDeSysProject(channel))
                {
                    var question = string.Format(PluginTexts.LocalizedString14, PluginBrandTexts.CoDeSysProductName);

                    var result = this.messageBoxService.ShowYesNo(question, CustomDialogIcons.Question);

                    if (result == CustomDialogResults.Yes)
                        await Task.Run(() => channel.Service.SaveProject());
                }

                // Runs for every connected instance, whether or not the user chose to save.
                await Task.Run(() => channel.Service.CloseProject());
            }
        }

        /// <summary>
        /// Decides membership by the directory of the instance's project file; a null or empty
        /// directory (no project path, or a root path) counts as not part. The optional path is
        /// passed to the properties service as given, null when omitted.
        /// </summary>
        bool IsPartOfCoDeSysProject(IPluginCommunicationChannel channel, string path = null)
        {
            var projectPath = Path.GetDirectoryName(channel.Service.GetProjectPath());

            if (string.IsNullOrEmpty(projectPath))
                return false;

            return this.projectPropertiesService.ExternalProjectIsPartOfWarpProject(projectPath, path);
        }
    }
}
