/*
 * Drives the portal's main window. At construction it checks whether the command line asks for a
 * package install and, if so, hides the shell. Its taskbar progress properties follow progress
 * events. Startup runs when the view executes DisplayWelcomeScreenCommand: it shows any update
 * result, restores the dock layout and handles a requested package install. It then opens a file
 * named on the command line or shows the start stage, and finally awaits every lifecycle handler's
 * OnStartup. The global Exit command closes the project, awaits each handler's OnShutdown, sets
 * _shouldClose and shuts the application down, and ClosingAsync uses that flag to avoid closing
 * the project twice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;
using System.Windows.Threading;
using TelriRa.AutomationPortal.Api.Commands;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Progress;
using TelriRa.AutomationPortal.Archive;
using TelriRa.AutomationPortal.Main;
using TelriRa.AutomationPortal.Main.Private.Views;
using TelriRa.AutomationPortal.Packages;
using TelriRa.AutomationPortal.Packages.Models;
using TelriRa.AutomationPortal.Ribbon;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.Common.Application;
using Cinch;
using TelriRa.CommonSystemServices.Assertion;
using TelriRa.Common.CommandLine;
using TelriRa.Localization;
using MEFedMVVM.ViewModelLocator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;

namespace TelriRa.AutomationPortal
{
    [ExportViewModel("ShellViewModel")]
    public class ShellViewModel : NotifyPropertyChanged, IClosable, IMainWindow
    {
        #region WPF Command updates
        /// <summary>
        /// Command-line switch names. InstallPackage is tested as a switch and also used to read
        /// the switch's parameter, which is the package name.
        /// </summary>
        private const string InstallPackage = "InstallPackage";
        private const string UpdateOk = "UpdateOk";
        private const string UpdateFailed = "UpdateFailed";
        #endregion

        #region Members

        private string _documentName;
        private readonly IApplication _application;
        private readonly ILoggerFacade _loggerFacade;
        private readonly IBackstageService _backstageService;
        private readonly IDockSiteService _dockSiteService;
        private readonly ICommandLineService _commandLineService;
        private readonly IProjectOperationsService _projectOperationsService;
        private readonly IProjectArchiveService _projectArchiveService;
        private readonly IRegionManager _regionManager;
        private readonly IPackageService _packageService;
        private readonly IDeviceResourceService _deviceResourceService;
        private readonly IEnumerable<IPortalApplicationLifecycleHandler> _portalApplicationLifecycleHandlers;
        /// <summary>
        /// Set only in ShowShellOnExit, after the project has closed and all shutdown handlers have
        /// finished. ClosingAsync reads it to skip its own CloseProjectAsync call.
        /// </summary>
        private bool _shouldClose;
        private readonly ICommand _displayWelcomeScreenCommand;

        #endregion

        #region Constructor

        [ImportingConstructor]
        public ShellViewModel(IApplication application,
            ILoggerFacade loggerFacade,
            IGlobalCommands globalCommands,
            IBackstageService backstageService,
            IDockSiteService dockSiteSerialization,
            ICommandLineService commandLineService,
            IProjectOperationsService projectOperationsService,
            IProjectArchiveService projectArchiveService,
            IRegionManager regionManager,
            IMainWindowService mainWindowService,
            IPackageService packageService,
            IProgressService progressService,
            IDeviceResourceService deviceResourceService,
            [ImportMany] IEnumerable<IPortalApplicationLifecycleHandler> portalApplicationLifecycleHandlers)
        {
            Assert.IsNotNull(globalCommands, "globalCommands");

            _portalApplicationLifecycleHandlers = portalApplicationLifecycleHandlers;
            _commandLineService = commandLineService;
            _packageService = packageService;
            _backstageService = backstageService;
            _projectOperationsService = projectOperationsService;
            _dockSiteService = dockSiteSerialization;
            _projectArchiveService = projectArchiveService;
            _loggerFacade = loggerFacade;
            _application = application;
            _regionManager = regionManager;
            _deviceResourceService = deviceResourceService;
            // Exit runs ShowShellOnExit asynchronously through the global command, so it follows
            // the same path as any other Exit invocation.
            globalCommands.Exit.RegisterCommand(new AsyncDelegateCommand(ShowShellOnExit));
            // Nothing in this class executes this command. The startup sequence begins only when
            // the view triggers DisplayWelcomeScreenCommand.
            _displayWelcomeScreenCommand = new AsyncDelegateCommand(DisplayWelcomeScreenAsync);

            mainWindowService.MainWindow = this;
            DocumentName = string.Empty;

            // Install mode hides the shell. Both branches keep the taskbar entry off, and it
            // appears only once SetWindowStateToMaximized runs.
            if (IsStartupInstallationOfPackage())
            {
                _loggerFacade.Info("Automation Portal is ready.", "ShellViewModel", "ShellViewModel");
                ShellVisibility = Visibility.Hidden;
                ShowInTaskbar = false;
            }
            else
            {
                ShellVisibility = Visibility.Visible;
                ShowInTaskbar = false;
            }

            // Every progress report is copied into CurrentProgress and CurrentProgressState by
            // ShellProgressChanged.
            progressService.ProgressChanged += ShellProgressChanged;
        }

        #endregion

        #region Properties

        private bool IsStartupInstallationOfPackage()
        {
            // True when the install switch is present or the first positional argument is a
            // package. InstallPackageWhenWindowIsFullyLoadedAsync applies the same two tests in
            // the same order to pick the package name.
            return _commandLineService.CheckSwitch(InstallPackage) || _commandLineService.FirstArgumentIsPackage();
        }

        public ICommand DisplayWelcomeScreenCommand
        {
            get { return _displayWelcomeScreenCommand; }
        }

        /// <summary>
        /// Gets / sets the name of the current document.
        /// </summary>
        public string DocumentName
        {
            get { return _documentName; }
            set
            {
                _documentName = value;
                FirePropertyChanged("DocumentName");
            }
        }

        /// <summary>
        /// Gets / sets the progress value for the taskbar progress.
        /// </summary>
        public double CurrentProgress
        {
            get { return GetValue<double>(); }

            set { SetValue(value); }
        }

        /// <summary>
        /// Gets / sets the current taskbar progress state.
        /// </summary>
        public TaskbarItemProgressState CurrentProgressState
        {
            get { return GetValue<TaskbarItemProgressState>(); }

            set { SetValue(value); }
        }

        /// <summary>
        /// Gets / sets the visibility of the shell.
        /// </summary>
        public Visibility ShellVisibility
        {
            get { return GetValue<Visibility>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets / sets whether we want Automation Portal to be visible in
        /// the taskbar or not. It is useful for when we don't want the 
        /// portal to interfere with its child windows, e.g. the Visualization
        /// View.
        /// </summary>
        public bool ShowInTaskbar
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }
        #endregion

        #region Methods

        #region Private

        /// <summary>
        /// If CloseProjectAsync returns false, exit is abandoned before any handler is told about
        /// shutdown and before _shouldClose is set.
        /// </summary>
        private async Task ShowShellOnExit()
        {
            if (!await _projectOperationsService.CloseProjectAsync())
            {
                return;
            }

            var handlers = _portalApplicationLifecycleHandlers.ToList();
            // Handlers run concurrently. If any of them faults, the awaited WhenAll throws and
            // neither the flag nor the shutdown call below is reached.
            await Task.WhenAll(handlers.Select(h => h.OnShutdown()));

            // The flag is set before Shutdown so that a later ClosingAsync call does not close the
            // project a second time.
            _shouldClose = true;
            _loggerFacade.Info("Closing down...", "ShowShellOnExit", "ShellViewModel");
            _application.Shutdown();
        }

        #endregion

        #region IClosable

        ///<summary>
        /// Method called when the view requests to be closed
        ///</summary>
        public async Task<bool> ClosingAsync()
        {
            _loggerFacade.Info("ClosingAsync has been called...", "ClosingAsync", "ShellViewModel");

            // When the close starts from the window rather than from Exit, the project is closed
            // here. A false result from CloseProjectAsync is passed on as false, so the close is
            // refused.
            if (!_shouldClose)
            {
                if (!await _projectOperationsService.CloseProjectAsync())
                {
                    return false;
                }
            }

            // The layout is saved on both paths, but only after the project has closed.
            // DisplayWelcomeScreenAsync restores it with LoadLayout.
            _dockSiteService.SaveLayout();
            _loggerFacade.Info("_shouldClose is true", "ClosingAsync", "ShellViewModel");
            return true;
        }

        /// <summary>
        /// Wiring interface for telling system to close me down!
        /// </summary>
        public void Close()
        {
        }

        #endregion

        #region IMainWindow Implementation

        private async Task DisplayWelcomeScreenAsync()
        {
            // Update results are reported before anything else, including a package prompt.
            ShowUpdateResult();
            // Awaiting the delay hands control back to the dispatcher for about 10 ms before the
            // layout is loaded.
            await Task.Delay(TimeSpan.FromMilliseconds(10));
            _dockSiteService.LoadLayout();
            // Returns at once when no package is named. Otherwise it ends by requesting
            // application shutdown, and execution still continues with the steps below.
            await InstallPackageWhenWindowIsFullyLoadedAsync();

            string fileToOpen = _commandLineService.FileName;

            if (string.IsNullOrEmpty(fileToOpen))
            {
                if (Application.Current.Dispatcher != null)
                {
                    // ApplicationIdle priority queues the start stage behind higher-priority
                    // dispatcher work. Awaiting the operation makes the OnStartup handlers run
                    // after it.
                    await Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new System.Action(DisplayWelcomeScreen));
                }
                else
                {
                    _loggerFacade.Error("Automation Portal missing dispatcher instance!!!", "DisplayWelcomeScreenAsync", "ShellViewModel");
                }
            }
            else
            {
                // MainView is activated and the window maximized before the file opens. First() in
                // ActivateView throws if the main content region holds no MainView.
                ActivateView<MainView>();
                SetWindowStateToMaximized();

                // The extension is compared case-insensitively. Files that match go to the archive
                // service, which is called without awaiting, and every other file goes to
                // OpenProjectAsync.
                if (fileToOpen.EndsWith(ApplicationTexts.ProjectArchiveExtension, StringComparison.InvariantCultureIgnoreCase))
                {
                    _loggerFacade.Info("Loading automation portal project archive: " + fileToOpen + "...", "DisplayWelcomeScreenAsync", "ShellViewModel");
                    _projectArchiveService.OpenArchive(fileToOpen);
                }
                else
                {
                    _loggerFacade.Info("Loading automation portal project: " + fileToOpen + "...", "DisplayWelcomeScreenAsync", "ShellViewModel");
                    await _projectOperationsService.OpenProjectAsync(fileToOpen);
                }
            }

            // Reached on both branches, so startup handlers run after a file has opened or the
            // start stage has been queued and run.
            var handlers = _portalApplicationLifecycleHandlers.ToList();
            await Task.WhenAll(handlers.Select(h => h.OnStartup()));
        }

        private void SetWindowStateToMaximized()
        {
            var mainWindow = Application.Current.MainWindow;
            // The failure is logged before the exception is thrown, so callers see an
            // InvalidOperationException.
            if (mainWindow == null)
            {
                _loggerFacade.Log("Could not get the main window.", Category.Exception, Priority.High);
                throw new InvalidOperationException("Could not get the main window.");
            }

            Application.Current.MainWindow.WindowState = WindowState.Maximized;
            // NaN resets Left to its unset value, so the maximized window is not tied to an
            // earlier horizontal position.
            Application.Current.MainWindow.Left = double.NaN;
            // The taskbar entry is turned on here, and on no other path.
            ShowInTaskbar = true;
        }

        private void ShowUpdateResult()
        {
            // Without a main window both update switches are ignored and no message or log entry
            // is produced.
            if (Application.Current.MainWindow == null)
            {
                return;
            }

            // The two switches are checked independently. If both are present, the failure box is
            // shown first and the success box second.
            if (_commandLineService.CheckSwitch(UpdateFailed))
            {
                _loggerFacade.Log("The update of Automation Portal failed.", Category.Warn, Priority.High);
                MessageBox.Show(Application.Current.MainWindow, "The update of Automation Portal failed.", "Update failed", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            if (_commandLineService.CheckSwitch(UpdateOk))
            {
                var entryAssembly = Assembly.GetEntryAssembly();
                // When no entry assembly is available the version argument is null, and the
                // message ends with an empty version.
                string message = string.Format("Automation Portal was updated to version {0}.", entryAssembly == null ? null : entryAssembly.GetName().Version);
                _loggerFacade.Info(message, "ShowUpdateResult", "ShellViewModel");
                MessageBox.Show(Application.Current.MainWindow, message, "Update completed", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void DisplayWelcomeScreen()
        {
            _backstageService.OpenStartStage();
            SetWindowStateToMaximized();
        }

        #endregion

        /// <summary>
        /// The name comes from the install switch's parameter first. Failing that, it is the first
        /// positional argument when the command-line service reports it as a package.
        /// </summary>
        private async Task InstallPackageWhenWindowIsFullyLoadedAsync()
        {
            string packageName = null;
            if (_commandLineService.CheckSwitch(InstallPackage))
            {
                packageName = _commandLineService.GetSwitchArgumentParameter(InstallPackage);
            }
            else if (_commandLineService.FirstArgumentIsPackage())
            {
                packageName = _commandLineService.Arguments.First();
            }

            if (string.IsNullOrEmpty(packageName))
            {
                return;
            }

            // exitCode stays 0 when the user declines, when there is no main window, or when the
            // install returns null. Only an exception sets it to 1.
            int exitCode = 0;
            try
            {
                // Short-circuit evaluation means that without a main window no prompt appears and
                // nothing is installed, yet shutdown with code 0 still follows.
                if (Application.Current.MainWindow != null && MessageBox.Show(Application.Current.MainWindow, "Do you want to install the package " + packageName, "Package Manager", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    _loggerFacade.Info("Installing package: " + packageName + ".", "InstallPackageWhenWindowIsFullyLoadedAsync", "ShellViewModel");

                    PortalPackageModel package = await _packageService.InstallPackageAsync(packageName);
                    // A null result skips the confirmation box, and the exit code stays 0.
                    if (package != null)
                    {
                        _loggerFacade.Info("Package was saved to disk.", "InstallPackageWhenWindowIsFullyLoadedAsync", "ShellViewModel");
                        MessageBox.Show(Application.Current.MainWindow, "Package was saved to disk.", "Package installed.", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            }
            catch (Exception e)
            {
                exitCode = 1;
                // Passing the exception itself into the format string logs its full ToString text,
                // stack trace included, at Info level.
                _loggerFacade.Info(string.Format("Installing failed. Exitcode: {0}, package name: {1}, exception message: {2}",
                    "Failed", packageName, e),
                    "InstallPackageWhenWindowIsFullyLoadedAsync", "ShellViewModel");
                // This error box has no owner window, unlike the other boxes shown here.
                MessageBox.Show("Update failed. Reason: " + e.Message + ".",
                    "Error while trying to update Automation Portal",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Every path past the empty-name check ends here. Once a package is named the
            // application always shuts down, whatever the user answered.
            Application.Current.Shutdown(exitCode);
        }

        private void ActivateView<T>()
        {
            // Looks up the main content region by name. OfType<T>().First() throws if the region
            // holds no view of type T.
            var region = _regionManager.Regions[RegionNames.MainContent];
            var view = region.Views.OfType<T>().First();
            region.Activate(view);
        }

        private void ShellProgressChanged(object sender, TaskbarProgressEventArgs e)
        {
            // Both values come straight from the event and reach the view through the
            // property-change notifications raised by SetValue.
            CurrentProgress = e.Progress;
            CurrentProgressState = e.State;
        }

        #endregion
    }
}
