/*
 * A view model behind the main toolbar, ribbon and application-menu backstage that turns user
 * commands into calls on project, workspace, undo, package and archive services and exposes their
 * state for binding. The constructor stores the imported services, builds the commands and
 * registers some of them with the shared global commands. It also subscribes to service events so
 * that can-execute states and bound properties refresh when a project opens, saves, closes or
 * becomes dirty, when the selection changes, or when undo history changes. The new, open, close
 * and open-archive flows all call CloseProjectAsync first and continue only when it returns true.
 * ProjectName and ProjectPath are a linked pair edited in the save-as stage, where changing the
 * name rewrites the last folder of the path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Commands;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Drawing;
using TelriRa.AutomationPortal.Api.Progress;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.Ribbon;
using TelriRa.AutomationPortal.Api.Selection;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.AutomationPortal.Api.Workspace.ViewModels;
using TelriRa.AutomationPortal.Archive;
using TelriRa.AutomationPortal.Builder;
using TelriRa.AutomationPortal.DeviceEditor;
using TelriRa.AutomationPortal.Exceptions;
using TelriRa.AutomationPortal.ExternalToolsSettings;
using TelriRa.AutomationPortal.IO;
using TelriRa.AutomationPortal.Main;
using TelriRa.AutomationPortal.Main.Private.Views;
using TelriRa.AutomationPortal.Packages;
using TelriRa.AutomationPortal.Project;
using TelriRa.AutomationPortal.ProjectSettings.Private.ViewModels;
using TelriRa.AutomationPortal.RemoteControl.Vnc;
using TelriRa.AutomationPortal.Ribbon;
using TelriRa.AutomationPortal.Undo;
using TelriRa.AutomationPortal.Workspace;
using TelriRa.AutomationPortal.Workspace.Private.ViewModels;
using TelriRa.Brand;
using TelriRa.Common.Commands;
using TelriRa.Common.Mvvm;
using TelriRa.Common.Project;
using TelriRa.CommonSystemServices.IO;
using TelriRa.Localization;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;

namespace TelriRa.AutomationPortal.MainToolbar.Private.ViewModels
{
    /// <summary>
    /// Exported by name so the view-model locator can build it with its imported constructor. As an
    /// IProjectAware it registers itself in the constructor, and ProjectOpened, ProjectClosing and
    /// ProjectClosed are its callbacks for that service.
    /// </summary>
    [ExportViewModel("MainToolBarViewModel")]
    internal class MainToolBarViewModel : TelriRa.Common.Mvvm.ViewModelBase, IProjectAware
    {
        /// <summary>
        /// Searched in OnSelectionChanged to find the portal object equal to the current primary
        /// selection, whose workspace container becomes SelectedDevice.
        /// </summary>
        private readonly IRepository<IPortalObject> m_PortalObjectRepository;
        private readonly IDockingToolWindowStateService m_DockingToolWindowStateService;
        private readonly IWorkspaceDisplayModeService m_WorkspaceDisplayModeService;
        private readonly IProjectPropertiesService m_ProjectPropertiesService;
        private readonly IOpenFileService m_OpenFileService;
        private readonly IProgressService m_ProgressService;
        private readonly IExternalToolsService m_ExternalToolsService;
        private readonly IUndoManager m_UndoManager;
        private readonly IGlobalCommands m_GlobalCommands;
        private readonly IWorkspaceService m_WorkspaceService;
        private readonly IRegionManager m_RegionManager;
        private readonly IProjectOperationsService m_ProjectOperationsService;
        private readonly IDirtyService m_DirtyService;
        private readonly ILoggerFacade m_LoggerFacade;
        private readonly IMessageBoxService m_MessageBoxService;
        private readonly IBackstageService m_BackstageService;
        private readonly IFolderBrowserService m_FolderBrowser;
        private readonly IProcessService m_ProcessService;
        private readonly IVncService m_VncService;
        private readonly IDockSiteService m_DockSiteService;
        private readonly IDeviceEditorService m_DeviceEditorService;
        /// <summary>
        /// Command fields are assigned once in the constructor and handed out by read-only
        /// properties; nothing reassigns them afterwards.
        /// </summary>
        private readonly DelegateCommand m_WorkSpaceDisplayModeCommand;
        /// <summary>
        /// Supplied by the build command provider rather than built here. Its can-execute is
        /// re-queried when the selected device changes or when the selected buildable reports a
        /// change to IsBuildRequired.
        /// </summary>
        private readonly IBuildCommand m_BuildCommand;
        private readonly DelegateCommand m_OpenExternalToolsSettingsCommand;
        private readonly DelegateCommand m_OpenProjectSettingsCommand;
        private readonly DelegateCommand m_OpenVncCommand;
        private readonly DelegateCommand m_SelectImageCommand;
        private readonly ICommand m_OpenProjectCommand;
        private readonly ICommand m_TogglePanCommand;
        /// <summary>
        /// m_SaveCommand, m_CloseCommand, m_SaveAsCommand and m_SelectImageCommand are kept as
        /// concrete command types because event handlers and setters call RaiseCanExecuteChanged on
        /// them, so bound buttons follow project and selection state.
        /// </summary>
        private readonly DelegateCommand m_SaveCommand;
        private readonly AsyncDelegateCommand m_CloseCommand;
        private readonly DelegateCommand m_SaveAsCommand;
        private readonly ICommand m_BrowseFolderCommand;
        private readonly ICommand m_OpenProjectFolderCommand;
        private readonly ICommand m_BringToFrontCommand;
        private readonly ICommand m_BringForwardCommand;
        private readonly ICommand m_SendToBackCommand;
        private readonly ICommand m_SendBackwardsCommand;
        private readonly IProjectArchiveService m_ProjectArchiveService;
        private readonly AsyncDelegateCommand m_ExportProjectArchiveCommand;
        private readonly IUIVisualizerService m_UIVisualizerService;
        private readonly IPackageService m_PackageService;
        /// <summary>
        /// Every exported IRibbonItem, copied into a list once so PluginRibbonItems and
        /// PluginRibbonItemsVisible see a fixed set.
        /// </summary>
        private readonly List<IRibbonItem> m_RibbonItems;
        /// <summary>
        /// Wraps the recent-project collection so RecentProjects can hand the binding an
        /// ICollectionView over it.
        /// </summary>
        private readonly CollectionViewSource m_RecentFiles;
        /// <summary>
        /// Cleared and refilled by UpdateUndoCommands each time the undo drop-down opens.
        /// </summary>
        private readonly ObservableCollection<DelegateCommand> m_UndoCommands;
        /// <summary>
        /// The first imported regional selection service, or null when none was exported.
        /// OnSelectionChanged and the select-image methods read its PrimarySelection.
        /// </summary>
        private readonly IRegionalSelectionService m_SelectionService;
        /// <summary>
        /// Kept in a field for the lifetime of the view model. It forwards InPanMode changes on the
        /// workspace service as this model's own InPanMode change.
        /// </summary>
        private readonly PropertyObserver<IWorkspaceService> m_WorkspaceServiceObserver;
        /// <summary>
        /// Replaced whenever a selection change lands on an IBuildable device, so only the most
        /// recent observer is referenced here.
        /// </summary>
        private PropertyObserver<IBuildable> m_IsBuildRequiredPropertyObserver;
        private readonly ICommand m_OpenProjectArchiveCommand;
        /// <summary>
        /// Backing field for NonInstalledPackagesCount, whose setter also keeps
        /// m_HasNonInstalledPackages in step.
        /// </summary>
        private int m_NonInstalledPackagesCount;
        private bool m_HasNonInstalledPackages;
        /// <summary>
        /// Backing field for SelectedDevice; it is changed only through that property's setter.
        /// </summary>
        private IWorkSpaceDesignerItemViewModel m_SelectedDevice;
        /// <summary>
        /// Set while OpenRecentProject runs, so a second recent-project request that arrives before
        /// the first finishes returns at once.
        /// </summary>
        private bool m_IsOpeningProject;

        /// <summary>
        /// MEF supplies every argument. regionalSelectionServices and ribbonItems collect all
        /// exports of their type, and several services are used only here and are not stored.
        /// </summary>
        [ImportingConstructor]
        public MainToolBarViewModel(IRepository<IPortalObject> portalObjectRepository,
                                    IDockingToolWindowStateService dockingToolWindowStateService,
                                    IWorkspaceDisplayModeService workspaceDisplayModeService,
                                    IProjectPropertiesService projectPropertiesService,
                                    IProjectAwareService projectAwareService,
                                    IOpenFileService openFileService,
                                    IProgressService progressService,
                                    IBuildCommandProvider buildCommandProvider,
                                    IExternalToolsService externalToolsService,
                                    IUndoManager undoManager,
                                    IGlobalCommands globalCommands,
                                    IWorkspaceService workspaceService,
                                    IRegionManager regionManager,
                                    IProjectOperationsService projectOperationsService,
                                    IRecentProjectService recentService,
                                    IDirtyService dirtyService,
                                    ILoggerFacade loggerFacade,
                                    IMessageBoxService messageBoxService,
                                    IBackstageService backstageService,
                                    IFolderBrowserService folderBrowser,
                                    IProcessService processService,
                                    IVncService vncService,
                                    IDockSiteService dockSiteService,
                                    [ImportMany] IEnumerable<IRegionalSelectionService> regionalSelectionServices,
                                    IUserSettings userSettings,
                                    IDeviceEditorService deviceEditorService,
                                    IProjectArchiveService projectArchiveService,
                                    IUIVisualizerService uiVisualizerService,
                                    IPackageService packageService,
                                    [ImportMany] IEnumerable<IRibbonItem> ribbonItems)
        {
            m_PortalObjectRepository = portalObjectRepository;
            m_DockingToolWindowStateService = dockingToolWindowStateService;
            m_WorkspaceDisplayModeService = workspaceDisplayModeService;
            m_ProjectPropertiesService = projectPropertiesService;
            m_OpenFileService = openFileService;
            m_ProgressService = progressService;
            m_ExternalToolsService = externalToolsService;
            m_UndoManager = undoManager;
            m_GlobalCommands = globalCommands;
            m_WorkspaceService = workspaceService;
            m_RegionManager = regionManager;
            m_ProjectOperationsService = projectOperationsService;
            m_DirtyService = dirtyService;
            m_LoggerFacade = loggerFacade;
            m_MessageBoxService = messageBoxService;
            m_BackstageService = backstageService;
            m_FolderBrowser = folderBrowser;
            m_ProcessService = processService;
            m_VncService = vncService;
            m_DockSiteService = dockSiteService;
            m_DeviceEditorService = deviceEditorService;
            m_ProjectArchiveService = projectArchiveService;
            m_UIVisualizerService = uiVisualizerService;
            m_PackageService = packageService;
            // ToList enumerates the imports once, so later reads do not re-run the enumeration.
            m_RibbonItems = ribbonItems.ToList();
            m_UndoCommands = new ObservableCollection<DelegateCommand>();

            // Registration makes this object one of the project-aware listeners; the name and path
            // sync in ProjectOpened depends on it.
            projectAwareService.Register(this);

            // The build command comes from the provider, so this model only exposes it and raises
            // its can-execute changes.
            m_BuildCommand = buildCommandProvider.ProvideGenerateCommand();
            m_WorkSpaceDisplayModeCommand = new DelegateCommand(ToggleDisplayedMode);
            // Typed command: the bound parameter is the IProjectMetadata of the recent entry that
            // was clicked, which is passed to OpenRecentProject.
            m_OpenProjectCommand = new DelegateCommand<IProjectMetadata>(OpenRecentProject);
            m_OpenExternalToolsSettingsCommand = new DelegateCommand(OpenExternalToolsSettings);
            m_OpenProjectSettingsCommand = new DelegateCommand(OpenProjectSettings);
            m_OpenVncCommand = new DelegateCommand(OpenVnc);
            // Select-image is enabled only when the primary selection is a drawing object that
            // reports CanSelectImage. OnSelectionChanged re-queries it on every selection change.
            m_SelectImageCommand = new DelegateCommand(SelectImage, CanSelectImage);
            ResetLayoutCommand = new DelegateCommand(ResetLayout);
            m_TogglePanCommand = new DelegateCommand(TogglePan);
            // Browsing for a folder requires an open project. Opening the project folder also
            // needs a non-empty project path.
            m_BrowseFolderCommand = new DelegateCommand(BrowseFolder, CanBrowseFolder);
            m_OpenProjectFolderCommand = new DelegateCommand(OpenProjectFolder, CanOpenProjectFolder);
            // These four z-order commands call the workspace service's methods directly and have
            // no can-execute check. They act on whatever the service treats as selected.
            m_BringToFrontCommand = new DelegateCommand(m_WorkspaceService.BringSelectedItemsToFront);
            m_BringForwardCommand = new DelegateCommand(m_WorkspaceService.BringSelectedItemsForward);
            m_SendBackwardsCommand = new DelegateCommand(m_WorkspaceService.SendSelectedItemsBackward);
            m_SendToBackCommand = new DelegateCommand(m_WorkspaceService.SendSelectedItemsToBack);
            // Archive export can run only while ProjectPath is non-empty. Opening an archive has
            // no can-execute check.
            m_ExportProjectArchiveCommand = new AsyncDelegateCommand(CreateArchiveAsync, CanCreateArchive);
            m_OpenProjectArchiveCommand = new AsyncDelegateCommand(OpenProjectArchiveAsync);

            // Undo, Redo, Help, Open and New are registered into the shared global commands
            // instead of being exposed as properties. Anything that executes those global commands
            // reaches these handlers.
            m_GlobalCommands.Undo.RegisterCommand(new DelegateCommand(Undo));
            m_GlobalCommands.Redo.RegisterCommand(new DelegateCommand(Redo));
            m_GlobalCommands.Help.RegisterCommand(new DelegateCommand(Help));
            // CanOpenProject returns true unconditionally, so the Open command is always enabled.
            m_GlobalCommands.Open.RegisterCommand(new AsyncDelegateCommand(OpenProjectAsync, CanOpenProject));
            m_GlobalCommands.New.RegisterCommand(new AsyncDelegateCommand(CreateNewProjectAsync));

            // Kept in a field so the project and dirty event handlers below can re-query CanSave.
            m_SaveCommand = new DelegateCommand(SaveProject, CanSave);
            m_GlobalCommands.Save.RegisterCommand(m_SaveCommand);

            // Close is enabled only while a project is open. Its can-execute is raised after a
            // project is created, opened, opened from an archive or closed.
            m_CloseCommand = new AsyncDelegateCommand(CloseCurrentProjectAsync, CanClose);
            m_GlobalCommands.Close.RegisterCommand(m_CloseCommand);

            // The SaveAsCommand property runs SaveAs directly with the current name and path,
            // while the global SaveAs command only opens the save-as backstage stage and is
            // enabled whenever a project is open.
            m_SaveAsCommand = new DelegateCommand(SaveAs, CanSaveAs);
            m_GlobalCommands.SaveAs.RegisterCommand(new DelegateCommand(OpenBackstageSaveAs, CanOpenBackstageSaveAs));
            // When the workspace service raises a change for its InPanMode, this model raises
            // InPanMode too, so pan changes made elsewhere reach the toolbar toggle.
            m_WorkspaceServiceObserver = new PropertyObserver<IWorkspaceService>(workspaceService).RegisterHandler(service => InPanMode, service => FirePropertyChanged(() => InPanMode));

            // Each tool-window change raises the matching Is…Open property.
            // OnToolWindowStateChanged throws for a window type it does not list.
            m_DockingToolWindowStateService.ToolWindowStateChanged += OnToolWindowStateChanged;

            // Only the first selection service is used. With none, selection events are never
            // handled and SelectedDevice stays null.
            m_SelectionService = regionalSelectionServices.FirstOrDefault();
            if (m_SelectionService != null)
            {
                m_SelectionService.SelectionChanged += OnSelectionChanged;
            }

            // Opening, saving, closing and dirty-state changes all feed CanSave, which depends on
            // the open state, the project name, the version match and the dirty flag.
            m_ProjectOperationsService.ProjectOpened += (sender, args) => { m_SaveCommand.RaiseCanExecuteChanged(); };
            m_ProjectOperationsService.ProjectSaved += (sender, args) => { m_SaveCommand.RaiseCanExecuteChanged(); };
            m_ProjectOperationsService.ProjectClosed += (sender, args) =>
            {
                m_SaveCommand.RaiseCanExecuteChanged();
            };
            m_DirtyService.IsDirtyChanged += (sender, args) => { m_SaveCommand.RaiseCanExecuteChanged(); };

            // Undo history changes refresh the IsUndoEnabled and IsRedoEnabled bindings.
            m_UndoManager.UndoChanged += UndoManagerUndoChanged;

            // A backstage request records the requested stage name and opens the application menu.
            m_BackstageService.OpenStage += OnBackstageRequested;
            // The initial stage is the new-project stage, which UpdateStageStates treats as the
            // normal state.
            CurrentStageName = ApplicationTexts.NewProjectAction;

            // The news URL is read once from user settings; later changes to the setting are not
            // picked up.
            NewsUrl = userSettings.GetPropertyOrDefault<string>(CommonUserSettingsKeys.Section.Path, CommonUserSettingsKeys.NewsUrl);

            // The view is built over the recent list the service exposes, so changes to that
            // collection show through RecentProjects.
            m_RecentFiles = new CollectionViewSource { Source = recentService.Recent };

            // The NonInstalledPackagesCount setter also derives HasNonInstalledPackages. The
            // current value is read right after subscribing so the binding starts correct before
            // any event arrives.
            m_PackageService.InstalledPackagesChanged += (sender, args) =>
            {
                NonInstalledPackagesCount = m_PackageService.NonInstalledPackagesCount;
            };
            NonInstalledPackagesCount = m_PackageService.NonInstalledPackagesCount;

            // The update count and its flag are set here from the service and afterwards from the
            // event arguments. For example, 3 gives HasPackagesWithUpdates true and 0 gives false.
            m_PackageService.PackagesWithUpdatesChanged += OnPackageServicePackagesWithUpdatesChanged;
            PackagesWithUpdatesCount = m_PackageService.PackagesWithUpdatesCount;
            HasPackagesWithUpdates = PackagesWithUpdatesCount > 0;
        }

        /// <summary>
        /// Takes the count from the event arguments instead of reading the service again, and
        /// derives the flag with the same greater-than-zero rule as the constructor.
        /// </summary>
        private void OnPackageServicePackagesWithUpdatesChanged(object sender, PackagesWithUpdatesEventArgs e)
        {
            PackagesWithUpdatesCount = e.PackagesWithUpdatesCount;
            HasPackagesWithUpdates = PackagesWithUpdatesCount > 0;
        }

        /// <summary>
        /// The pattern match yields false when there is no primary selection or when it is not an
        /// IDrawingObject, before CanSelectImage is read.
        /// </summary>
        private bool CanSelectImage()
        {
            return m_SelectionService.PrimarySelection is IDrawingObject drawingObject && drawingObject.CanSelectImage;
        }

        /// <summary>
        /// Reached through SelectImageCommand, whose can-execute has checked that the primary
        /// selection is a drawing object that can select an image.
        /// </summary>
        private void SelectImage()
        {
            (m_SelectionService.PrimarySelection as IDrawingObject).SelectImage();
        }

        /// <summary>
        /// Settable auto-property, assigned once in the constructor to a command that runs
        /// ResetLayout.
        /// </summary>
        public ICommand ResetLayoutCommand { get; set; }

        public ICommand WorkSpaceDisplayModeCommand
        {
            get
            {
                return m_WorkSpaceDisplayModeCommand;
            }
        }

        /// <summary>
        /// Returns the provider's command unchanged, so its execution and can-execute rules belong
        /// to that command.
        /// </summary>
        public ICommand BuildCommand
        {
            get { return m_BuildCommand; }
        }

        public ICommand SelectImageCommand
        {
            get
            {
                return m_SelectImageCommand;
            }
        }

        public ICommand OpenExternalToolsSettingsCommand
        {
            get
            {
                return m_OpenExternalToolsSettingsCommand;
            }
        }

        public ICommand OpenProjectSettingsCommand
        {
            get
            {
                return m_OpenProjectSettingsCommand;
            }
        }

        public ICommand OpenVncCommand
        {
            get
            {
                return m_OpenVncCommand;
            }
        }

        /// <summary>
        /// Binds to the typed command built from OpenRecentProject, so the view must pass an
        /// IProjectMetadata parameter.
        /// </summary>
        public ICommand OpenRecentProjectCommand
        {
            get
            {
                return m_OpenProjectCommand;
            }
        }

        public ICommand TogglePanCommand
        {
            get { return m_TogglePanCommand; }
        }

        public ICommand OpenProjectFolderCommand
        {
            get
            {
                return m_OpenProjectFolderCommand;
            }
        }

        public ICommand BrowseFolderCommand
        {
            get
            {
                return m_BrowseFolderCommand;
            }
        }

        public ICommand SaveAsCommand
        {
            get
            {
                return m_SaveAsCommand;
            }
        }

        public ICommand ExportProjectArchiveCommand
        {
            get
            {
                return m_ExportProjectArchiveCommand;
            }
        }

        public ICommand OpenProjectArchiveCommand
        {
            get
            {
                return m_OpenProjectArchiveCommand;
            }
        }

        public ICommand SendToBackCommand
        {
            get
            {
                return m_SendToBackCommand;
            }
        }

        public ICommand SendBackwardsCommand
        {
            get
            {
                return m_SendBackwardsCommand;
            }
        }

        public ICommand BringForwardCommand
        {
            get
            {
                return m_BringForwardCommand;
            }
        }

        public ICommand BringToFrontCommand
        {
            get
            {
                return m_BringToFrontCommand;
            }
        }

        public string PortalVersion
        {
            get
            {
                var versionString = ApplicationTexts.VersionStringFormat;
                var executingAssembly = Assembly.GetEntryAssembly();
                var version = executingAssembly.GetName().Version;

                return string.Format(versionString, version.Major, version.Minor, version);
            }
        }

        /// <summary>
        /// The view of the CollectionViewSource built in the constructor over the recent projects.
        /// </summary>
        public ICollectionView RecentProjects
        {
            get
            {
                return m_RecentFiles.View;
            }
        }

        /// <summary>
        /// The setter acts only on a real change. It derives three flags from the new value and
        /// then raises SelectedDevice.
        /// </summary>
        public IWorkSpaceDesignerItemViewModel SelectedDevice
        {
            get
            {
                return m_SelectedDevice;
            }

            set
            {
                if (m_SelectedDevice != value)
                {
                    m_SelectedDevice = value;
                    // For null, all three flags become false, because the null-conditional access
                    // turns the formattable test into a test on null.
                    IsDeviceSelected = value != null;
                    IsDrawingDeviceSelected = value is DrawingObjectViewModel;
                    IsDeviceFormattable = value?.Model.PortalObject is IFormattableObject;
                    FirePropertyChanged("SelectedDevice");
                }
            }
        }

        public bool IsDeviceSelected
        {
            get { return GetValue<bool>(); }
            set { SetValue<bool>(value); }
        }

        /// <summary>
        /// Private flag set only from the SelectedDevice setter; it is true when the selected
        /// item's portal object is formattable.
        /// </summary>
        private bool IsDeviceFormattable
        {
            get { return GetValue<bool>(); }
            set { SetValue<bool>(value); }
        }

        /// <summary>
        /// Private flag set only from the SelectedDevice setter; it is true when the selected
        /// container is a DrawingObjectViewModel.
        /// </summary>
        private bool IsDrawingDeviceSelected
        {
            get { return GetValue<bool>(); }
            set { SetValue<bool>(value); }
        }

        /// <summary>
        /// The tool-window properties read straight through to the state service. Their change
        /// notifications come only from OnToolWindowStateChanged.
        /// </summary>
        public bool IsProjectExplorerOpen
        {
            get { return m_DockingToolWindowStateService.IsProjectExplorerOpen; }
        }

        public bool IsProductCatalogOpen
        {
            get { return m_DockingToolWindowStateService.IsProductCatalogOpen; }
        }

        public bool IsPropertyGridOpen
        {
            get { return m_DockingToolWindowStateService.IsPropertyGridOpen; }
        }

        public bool IsScanNetworkOpen
        {
            get { return m_DockingToolWindowStateService.IsScanNetworkOpen; }
        }

        public bool IsMessagesOpen
        {
            get { return m_DockingToolWindowStateService.IsMessagesOpen; }
        }

        public bool IsVariablesOpen
        {
            get { return m_DockingToolWindowStateService.IsVariablesOpen; }
        }

        public bool IsRestorePointsOpen
        {
            get { return m_DockingToolWindowStateService.IsRestorePointsOpen; }
        }

        /// <summary>
        /// True only in Detailed mode. ToggleDisplayedMode raises its change after switching modes.
        /// </summary>
        public bool IsDetailedModeDisplayed
        {
            get { return m_WorkspaceDisplayModeService.Mode == DisplayMode.Detailed; }
        }

        /// <summary>
        /// Read straight through to the device editor service. This model never raises a change for
        /// it.
        /// </summary>
        public bool IsDeviceEditEnabled
        {
            get { return m_DeviceEditorService.IsDeviceEditEnabled; }
        }

        /// <summary>
        /// Asks the active undo service on every read. UndoManagerUndoChanged raises this property
        /// and IsRedoEnabled together.
        /// </summary>
        public bool IsUndoEnabled
        {
            get { return m_UndoManager.ActiveUndoService.IsUndoAvailable(); }
        }

        public bool IsRedoEnabled
        {
            get { return m_UndoManager.ActiveUndoService.IsRedoAvailable(); }
        }

        /// <summary>
        /// Reads the workspace service. Its change is raised both by TogglePan and by the workspace
        /// observer built in the constructor.
        /// </summary>
        public bool InPanMode
        {
            get { return m_WorkspaceService.InPanMode; }
        }

        /// <summary>
        /// Filled by UpdateUndoCommands with one entry per undo description, most recent first as
        /// the service orders them.
        /// </summary>
        public ObservableCollection<DelegateCommand> UndoCommands
        {
            get
            {
                return m_UndoCommands;
            }
        }

        /// <summary>
        /// The undo list is rebuilt only when SetValue reports a change and the new value is true.
        /// Opening the drop-down shows current history, and closing it leaves the old entries in
        /// place.
        /// </summary>
        public bool IsUndoDropDownOpen
        {
            get
            {
                return GetValue<bool>();
            }

            set
            {
                if (SetValue(value) && value)
                {
                    UpdateUndoCommands();
                }
            }
        }

        /// <summary>
        /// After storing the value, a change notification named CanSaveAs is also raised.
        /// </summary>
        public bool IsSaveAsBackstageTabSelected
        {
            get
            {
                return GetValue<bool>();
            }

            set
            {
                SetValue(value);
                NotifyPropertyChanged(nameof(CanSaveAs));
            }
        }

        public bool IsExportArchiveBackstageTabSelected
        {
            get
            {
                return GetValue<bool>();
            }

            set
            {
                SetValue(value);
            }
        }

        public object IsOpenArchiveBackstageTabSelected
        {
            get
            {
                return GetValue<bool>();
            }

            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// Opening queues UpdateStageStates on the dispatcher at ApplicationIdle priority and
        /// returns, so the stage flags are set after pending higher-priority work. Closing creates
        /// a new project when none is open, clears the stage name and closes the backstage.
        /// </summary>
        public bool IsApplicationMenuOpen
        {
            get
            {
                return GetValue<bool>();
            }

            set
            {
                SetValue(value);
                if (value)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new System.Action(UpdateStageStates));
                    return;
                }

                // With no project open when the menu closes, creating a new project is started so
                // there is something to show.
                if (!m_ProjectOperationsService.IsProjectOpen)
                {
                    CreateNewProjectAsync();
                }

                // A null name matches none of the named stages in UpdateStageStates. The next time
                // the menu opens without a backstage request, it lands in the info stage.
                CurrentStageName = null;

                m_BackstageService.Close();
            }
        }

        /// <summary>
        /// Stage flags are set by UpdateStageStates for the backstage view; this model does not
        /// clear them when switching stages.
        /// </summary>
        public bool IsInNormalState
        {
            get
            {
                return GetValue<bool>();
            }

            set
            {
                SetValue(value);
            }
        }

        public bool IsInInstalledPackagesState
        {
            get
            {
                return GetValue<bool>();
            }

            set
            {
                SetValue(value);
            }
        }

        public int PackagesWithUpdatesCount
        {
            get
            {
                return GetValue<int>();
            }

            set
            {
                SetValue(value);
            }
        }

        public bool HasPackagesWithUpdates
        {
            get
            {
                return GetValue<bool>();
            }

            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// The setter stores and raises every time, even for an unchanged value.
        /// HasNonInstalledPackages follows the count: 2 gives true and 0 gives false.
        /// </summary>
        public int NonInstalledPackagesCount
        {
            get
            {
                return m_NonInstalledPackagesCount;
            }

            set
            {
                m_NonInstalledPackagesCount = value;
                HasNonInstalledPackages = value > 0;
                FirePropertyChanged("NonInstalledPackagesCount");
            }
        }

        public bool HasNonInstalledPackages
        {
            get
            {
                return m_HasNonInstalledPackages;
            }

            set
            {
                m_HasNonInstalledPackages = value;
                FirePropertyChanged("HasNonInstalledPackages");
            }
        }

        /// <summary>
        /// Also raises StateName, but only when SetValue reports that the stored value actually
        /// changed.
        /// </summary>
        public bool IsInInfoState
        {
            get
            {
                return GetValue<bool>();
            }

            set
            {
                if (SetValue(value))
                {
                    FirePropertyChanged("StateName");
                }
            }
        }

        /// <summary>
        /// Returns "StateSaved" while the application menu is open and an empty string otherwise.
        /// Its change is raised only from the IsInInfoState setter.
        /// </summary>
        public string StateName
        {
            get { return IsApplicationMenuOpen ? "StateSaved" : string.Empty; }
        }

        /// <summary>
        /// The stage name from the last backstage request, read later by UpdateStageStates. It is
        /// cleared when the menu closes.
        /// </summary>
        private string CurrentStageName
        {
            get
            {
                return GetValue<string>();
            }

            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// The setter rewrites ProjectPath before storing the new name, because its branches
        /// compare the path's last folder against the previous ProjectName.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return GetValue<string>();
            }

            set
            {
                // With ProjectPath null, only the name is stored and no path is derived.
                if (ProjectPath != null)
                {
                    var projectPath = ProjectPath.TrimEnd('\\');
                    // A path made only of backslashes trims to empty and is replaced with the
                    // default project folder.
                    if (projectPath.Length == 0)
                    {
                        projectPath = GetDefaultProjectPath();
                    }

                    var projectNameFolder = Path.GetFileName(projectPath);

                    // The check runs on the untrimmed path. A trailing separator marks a parent
                    // folder, so the name is appended: "C:\Docs\" with name "New" becomes
                    // "C:\Docs\New".
                    bool pathEndsWithSeparator = ProjectPath.EndsWith(Path.DirectorySeparatorChar.ToString());
                    if (pathEndsWithSeparator)
                    {
                        projectPath = Path.Combine(projectPath, value);
                    }
                    else if (projectNameFolder == ProjectName)
                    {
                        // The last folder equals the old name, so it is swapped: "C:\Docs\Old"
                        // with old name "Old" and new name "New" becomes "C:\Docs\New".
                        projectPath = Path.Combine(Path.GetDirectoryName(projectPath), value);
                    }
                    else if (string.IsNullOrEmpty(ProjectName))
                    {
                        // With no previous name, the new name is appended as a subfolder. If no
                        // branch matches, the trimmed path is written back without the new name.
                        projectPath = Path.Combine(projectPath, value);
                    }

                    // Assigning through the property normalises the separators and refreshes
                    // IsExistingFolder.
                    ProjectPath = projectPath;
                }

                // The name is stored only after the path is derived, because the branches above
                // need the old name.
                SetValue(value);
                // Save-as can execute only with a non-empty name, so any name change re-queries
                // it.
                m_SaveAsCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Both slash kinds become the platform separator before storing. The value must not be
        /// null, since Replace is called on it.
        /// </summary>
        public string ProjectPath
        {
            get
            {
                return GetValue<string>();
            }

            set
            {
                SetValue(value
                    .Replace('/', Path.DirectorySeparatorChar)
                    .Replace('\\', Path.DirectorySeparatorChar));

                // True only when the folder exists and contains at least one file or subfolder. An
                // existing empty folder counts as not existing, so saving into it is not flagged.
                IsExistingFolder = Directory.Exists(ProjectPath)
                    && Directory.EnumerateFileSystemEntries(ProjectPath).Any();
            }
        }

        public bool IsExistingFolder
        {
            get
            {
                return GetValue<bool>();
            }

            set
            {
                SetValue(value);
            }
        }

        public bool IsInStoreState
        {
            get
            {
                return GetValue<bool>();
            }

            set
            {
                SetValue(value);
            }
        }

        public bool IsInAboutState
        {
            get
            {
                return GetValue<bool>();
            }

            set
            {
                SetValue(value);
            }
        }

        public string NewsUrl
        {
            get
            {
                return GetValue<string>();
            }

            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// Read by CreateArchiveAsync and passed to the archive service to say whether restore
        /// points go into the archive.
        /// </summary>
        public bool IncludeRestorePoints { get; set; }

        /// <summary>
        /// Shows the restore-point size in megabytes, rounded to two decimals. For example, files
        /// totalling 3,670,016 bytes give 3,670,016 / 1,048,576 = 3.5.
        /// </summary>
        public string IncludeRestorePointsText
        {
            get
            {
                return string.Format(ApplicationTexts.ArchiveIncludeRestorePoints, Math.Round(GetRestorePointsSize(), 2));
            }
        }

        public List<IRibbonItem> PluginRibbonItems
        {
            get
            {
                return m_RibbonItems;
            }
        }

        /// <summary>
        /// Plug-in ribbon items are shown only when at least one IRibbonItem was exported.
        /// </summary>
        public bool PluginRibbonItemsVisible
        {
            get
            {
                return PluginRibbonItems.Any();
            }
        }

        /// <summary>
        /// Returns 0 when no project is open, when the project path is empty or when the
        /// RestorePoints folder is missing. Otherwise it sums the lengths of the files directly in
        /// that folder, not in its subfolders, and divides by 1024².
        /// </summary>
        private double GetRestorePointsSize()
        {
            if (!m_ProjectPropertiesService.IsProjectOpen || string.IsNullOrEmpty(m_ProjectPropertiesService.ProjectPath))
            {
                return 0;
            }

            var restorePointsPath = Path.Combine(m_ProjectPropertiesService.ProjectPath, "RestorePoints");
            if (!Directory.Exists(restorePointsPath))
            {
                return 0;
            }

            return new DirectoryInfo(restorePointsPath).GetFiles().Sum(file => file.Length) / Math.Pow(1024, 2);
        }

        /// <summary>
        /// Any answer other than No loads the default docking layout.
        /// </summary>
        private void ResetLayout()
        {
            if (m_MessageBoxService.ShowYesNo(ApplicationTexts.LayoutAreasObscured, "Reset layout", CustomDialogIcons.Question) == CustomDialogResults.No)
            {
                return;
            }

            m_DockSiteService.LoadDefaultLayout();
        }

        /// <summary>
        /// Tries "&lt;default name&gt; 1", "&lt;default name&gt; 2" and so on, and stops at the
        /// first ProjectPath that does not exist. Each assignment goes through the ProjectName
        /// setter, which rewrites the last folder of the path. For example, "D:\Proj\" becomes
        /// "D:\Proj\&lt;default name&gt; 1"; if that folder exists, the next try swaps the last
        /// folder to "&lt;default name&gt; 2". There is no upper bound. With a null path,
        /// Directory.Exists returns false, so the first name is kept.
        /// </summary>
        private void GenerateDefaultProjectName()
        {
            for (var i = 1; ;)
            {
                ProjectName = StringExtensions.CurrentCultureFormat(@"{0} {1}", ApplicationTexts.DefaultProjectName, i++);
                if (!Directory.Exists(ProjectPath))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// The stage name is stored before the menu opens, so the UpdateStageStates call that
        /// opening queues reads the requested stage.
        /// </summary>
        private void OnBackstageRequested(object sender, BackstageEventArgs e)
        {
            CurrentStageName = e.StageName;
            IsApplicationMenuOpen = true;
        }

        /// <summary>
        /// IsInNormalState is set true for every stage, and the chosen stage then sets its own
        /// flag. The plug-ins stage clears the info state and selects the save-as tab; any other
        /// unknown or null stage shows the info state. Both of those stages generate a default
        /// project name when no project is open or the open one is unnamed.
        /// </summary>
        private void UpdateStageStates()
        {
            IsInNormalState = true;
            var stageName = CurrentStageName;
            if (stageName == ApplicationTexts.NewProjectAction)
            {
                IsInNormalState = true;
            }
            else if (stageName == ApplicationTexts.AppStore)
            {
                IsInStoreState = true;
            }
            else if (stageName == ApplicationTexts.PlugInsView)
            {
                IsInInfoState = false;
                IsSaveAsBackstageTabSelected = true;
                if (!m_ProjectPropertiesService.IsProjectOpen || !m_ProjectPropertiesService.HasProjectName)
                {
                    GenerateDefaultProjectName();
                }
            }
            else
            {
                IsInInfoState = true;

                if (!m_ProjectPropertiesService.IsProjectOpen || !m_ProjectPropertiesService.HasProjectName)
                {
                    GenerateDefaultProjectName();
                }
            }
        }

        /// <summary>
        /// Raises the change itself because the display-mode service offers no notification that
        /// this model listens to.
        /// </summary>
        private void ToggleDisplayedMode()
        {
            m_WorkspaceDisplayModeService.ToggleMode();
            FirePropertyChanged(() => IsDetailedModeDisplayed);
        }

        /// <summary>
        /// The folder can be opened only when a project is open and has a non-empty path on disk.
        /// </summary>
        private bool CanOpenProjectFolder()
        {
            return m_ProjectPropertiesService.IsProjectOpen && !string.IsNullOrEmpty(m_ProjectPropertiesService.ProjectPath);
        }

        /// <summary>
        /// The same conditions are checked again so a direct call does nothing without a project
        /// path. A process is started with the folder path as its file name.
        /// </summary>
        private void OpenProjectFolder()
        {
            if (m_ProjectPropertiesService.IsProjectOpen &&
                !string.IsNullOrEmpty(m_ProjectPropertiesService.ProjectPath))
            {
                m_ProcessService.Start(new ProcessStartInfo { FileName = m_ProjectPropertiesService.ProjectPath });
            }
        }

        /// <summary>
        /// The dialog starts in the default project folder. On confirmation, the chosen folder
        /// becomes ProjectPath first, and the name is set afterwards; the name setter may then
        /// adjust the path as described there.
        /// </summary>
        private void BrowseFolder()
        {
            m_FolderBrowser.ShowNewFolderButton = true;
            m_FolderBrowser.SelectedPath = GetDefaultProjectPath();
            var result = m_FolderBrowser.ShowDialog(Application.Current.MainWindow);

            // ShowDialog returns a nullable bool, and only an explicit true applies the selection.
            if (result == true)
            {
                ProjectPath = m_FolderBrowser.SelectedPath;
                ProjectName = Path.GetFileName(ProjectPath);
            }
        }

        /// <summary>
        /// Folder browsing needs an open project.
        /// </summary>
        private bool CanBrowseFolder()
        {
            return m_ProjectOperationsService.IsProjectOpen;
        }

        /// <summary>
        /// A project that requires save-as goes to the save-project backstage stage instead.
        /// Otherwise the save task is created as the argument is built and handed to the progress
        /// service to display.
        /// </summary>
        private void SaveProject()
        {
            if (!m_ProjectOperationsService.RequiresSaveAs)
            {
                m_ProgressService.ShowProgress(new ProgressInformation(ApplicationTexts.SaveProjectTitle,
                                                                       ApplicationTexts.SaveProjectDescription,
                                                                       ApplicationTexts.SaveProjectError,
                                                                       m_ProjectOperationsService.SaveProjectAsync(),
                                                                       true));
            }
            else
            {
                m_BackstageService.Open(BackstageStageNames.SaveProject);
            }
        }

        /// <summary>
        /// Nothing is created when closing the current project is declined or fails. On success,
        /// Close is re-queried and the main view is activated.
        /// </summary>
        private async Task CreateNewProjectAsync()
        {
            m_LoggerFacade.Info("Creating new project");

            if (await CloseProjectAsync())
            {
                m_ProjectOperationsService.CreateNewProject();
                m_CloseCommand.RaiseCanExecuteChanged();
                ActivateMainRegionView<MainView>();
            }
        }

        /// <summary>
        /// The file is chosen before anything is closed, so cancelling the dialog keeps the current
        /// project. After a file is picked, the current project is closed before the new one loads.
        /// </summary>
        private async Task OpenProjectAsync()
        {
            try
            {
                m_LoggerFacade.Info("Opening project");

                m_OpenFileService.InitialDirectory = GetDefaultProjectPath();
                m_OpenFileService.FileName = null;
                m_OpenFileService.Filter = ApplicationBrandTexts.PortalProjectFilter;

                if (m_OpenFileService.ShowDialog(null) == true)
                {
                    if (await CloseProjectAsync())
                    {
                        try
                        {
                            // A LoadException is logged as a warning and shown with the failing
                            // file name. By then the previous project has already been closed.
                            await m_ProjectOperationsService.OpenProjectAsync(m_OpenFileService.FileName);
                        }
                        catch (LoadException loadException)
                        {
                            var message = ApplicationTexts.OpenProjectLoadFailed
                                .CurrentCultureFormat(loadException.Message,
                                                      loadException.InnerException.Message);

                            m_LoggerFacade.Warning(message);
                            m_MessageBoxService.ShowError(message, loadException.FileName);
                            return;
                        }

                        // Only after a successful load are Close re-queried, the main view
                        // activated and the application menu closed.
                        m_CloseCommand.RaiseCanExecuteChanged();
                        ActivateMainRegionView<MainView>();
                        IsApplicationMenuOpen = false;
                    }
                }
            }
            catch (DeviceMissingException ex)
            {
                // A missing device anywhere in the flow shows an error and returns to the start
                // stage. Any other exception is logged and rethrown to the command.
                m_MessageBoxService.ShowError($"{ApplicationTexts.OpenProjectFailed}{Environment.NewLine}{ex.Message}", "Device failed to load");
                m_BackstageService.OpenStartStage();
            }
            catch (Exception exception)
            {
                m_LoggerFacade.Error("Opening project failed", exception);
                throw;
            }
        }

        private bool CanOpenProject()
        {
            return true;
        }

        /// <summary>
        /// Close is allowed only while a project is open. CloseProjectAsync also uses this to
        /// decide whether there is anything to close.
        /// </summary>
        private bool CanClose()
        {
            return m_ProjectPropertiesService.IsProjectOpen;
        }

        /// <summary>
        /// The start stage opens only when the close went ahead.
        /// </summary>
        private async Task CloseCurrentProjectAsync()
        {
            if (await CloseProjectAsync())
            {
                m_BackstageService.OpenStartStage();
            }
        }

        /// <summary>
        /// Returns true when nothing is open or the service closed the project, and false when the
        /// service's close returned false. Every caller aborts on false.
        /// </summary>
        private async Task<bool> CloseProjectAsync()
        {
            if (CanClose())
            {
                m_LoggerFacade.Info("Closing active project");

                if (await m_ProjectOperationsService.CloseProjectAsync())
                {
                    m_CloseCommand.RaiseCanExecuteChanged();

                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the save-as stage, where ProjectName and ProjectPath are edited before SaveAs
        /// runs.
        /// </summary>
        private void OpenBackstageSaveAs()
        {
            m_BackstageService.Open(BackstageStageNames.SaveProjectAs);
        }

        private bool CanOpenBackstageSaveAs()
        {
            return m_ProjectPropertiesService.IsProjectOpen;
        }

        /// <summary>
        /// For example, ProjectPath "C:\Docs\New" with name "New" passes the parent "C:\Docs" and
        /// the name "New". A path that does not end with the name is passed unchanged as the
        /// parent.
        /// </summary>
        private void SaveAs()
        {
            // In order for the project to be saved as a new project we must remove the project name from the project path
            var saveAsFullPath = ProjectPath;
            if (saveAsFullPath.EndsWith(ProjectName))
            {
                saveAsFullPath = Path.GetDirectoryName(saveAsFullPath);
            }

            // The save-as task starts while the argument is built. The menu closes right after
            // ShowProgress returns.
            m_ProgressService.ShowProgress(new ProgressInformation(ApplicationTexts.SaveAsCommand,
                                                                   ApplicationTexts.SaveProjectDescription,
                                                                   ApplicationTexts.SaveProjectError,
                                                                   m_ProjectOperationsService.SaveProjectAsAsync(ProjectName, saveAsFullPath),
                                                                   true));

            IsApplicationMenuOpen = false;
        }

        /// <summary>
        /// Re-queried from the ProjectName setter, so the save-as button follows the name field.
        /// </summary>
        private bool CanSaveAs()
        {
            return m_ProjectPropertiesService.IsProjectOpen && !string.IsNullOrEmpty(ProjectName);
        }

        /// <summary>
        /// An open unnamed project, or any version mismatch, can always be saved. Otherwise saving
        /// requires the dirty flag; for example, a named project with a matching version and no
        /// changes cannot be saved.
        /// </summary>
        private bool CanSave()
        {
            if ((m_ProjectPropertiesService.IsProjectOpen && !m_ProjectPropertiesService.HasProjectName)
                    || !m_ProjectPropertiesService.HasMatchingProjectVersion)
            {
                return true;
            }

            return m_DirtyService.IsDirty;
        }

        /// <summary>
        /// Being async void, all failures are caught here and shown rather than propagated. The
        /// current project is closed before the file check, so a missing file leaves no project
        /// open.
        /// </summary>
        private async void OpenRecentProject(IProjectMetadata viewModel)
        {
            if (m_IsOpeningProject)
            {
                return;
            }

            try
            {
                m_IsOpeningProject = true;
                if (!await CloseProjectAsync())
                {
                    return;
                }

                if (!File.Exists(viewModel.FilePath))
                {
                    // The message is the localized text followed by the path and a space.
                    m_MessageBoxService.ShowError(ApplicationTexts.OpenRecentFileInvalid + viewModel.FilePath + ' ');
                    return;
                }

                // The menu is closed before loading starts. Close is not re-queried on this path.
                IsApplicationMenuOpen = false;
                await m_ProjectOperationsService.OpenProjectAsync(viewModel.FilePath);
                ActivateMainRegionView<MainView>();
            }
            catch (DeviceMissingException ex)
            {
                m_LoggerFacade.Error("Opening project failed, device is corrupt", ex);
                m_MessageBoxService.ShowError($"{ApplicationTexts.OpenProjectFailed}{Environment.NewLine}{ex.Message}", "Device failed to load");
                m_BackstageService.OpenStartStage();
            }
            catch (LoadException ex)
            {
                m_LoggerFacade.Error("Opening project failed, load exception", ex);
                m_MessageBoxService.ShowError($"{ApplicationTexts.OpenProjectFailed}{Environment.NewLine}{ex.Message}", "Device failed to load");
                m_BackstageService.OpenStartStage();
            }
            catch (Exception exception)
            {
                m_LoggerFacade.Error("Opening project failed", exception);
                m_MessageBoxService.ShowError($"{ApplicationTexts.OpenProjectFailed}{Environment.NewLine}{exception.Message}");
                m_BackstageService.OpenStartStage();
            }
            finally
            {
                // Runs on every exit, including the early returns, so a later recent-project
                // request is not blocked.
                m_IsOpeningProject = false;
            }
        }

        /// <summary>
        /// Flips the service flag and raises InPanMode. The workspace observer may raise it again
        /// if the service also notifies.
        /// </summary>
        private void TogglePan()
        {
            m_WorkspaceService.InPanMode = !m_WorkspaceService.InPanMode;
            FirePropertyChanged(() => InPanMode);
        }

        /// <summary>
        /// Each listed window type raises its own Is…Open property; any other value throws
        /// ArgumentException.
        /// </summary>
        private void OnToolWindowStateChanged(object sender, ToolWindowStateEventArgs e)
        {
            switch (e.ToolWindowType)
            {
                case ToolWindowType.ProjectExplorer:
                    FirePropertyChanged(() => IsProjectExplorerOpen);
                    break;
                case ToolWindowType.ProductCatalog:
                    FirePropertyChanged(() => IsProductCatalogOpen);
                    break;
                case ToolWindowType.PropertyGrid:
                    FirePropertyChanged(() => IsPropertyGridOpen);
                    break;
                case ToolWindowType.ScanNetwork:
                    FirePropertyChanged(() => IsScanNetworkOpen);
                    break;
                case ToolWindowType.Messages:
                    FirePropertyChanged(() => IsMessagesOpen);
                    break;
                case ToolWindowType.Variables:
                    FirePropertyChanged(() => IsVariablesOpen);
                    break;
                case ToolWindowType.RestorePoints:
                    FirePropertyChanged(() => IsRestorePointsOpen);
                    break;
                default:
                    throw new ArgumentException("Not a type: " + e.ToolWindowType, "e");
            }
        }

        /// <summary>
        /// A cleared selection resets SelectedDevice and re-queries Build. Otherwise the
        /// repository's first portal object equal to the selection is mapped to its workspace
        /// container.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            var primarySelection = m_SelectionService.PrimarySelection;
            if (primarySelection == null)
            {
                SelectedDevice = null;
                m_BuildCommand.RaiseCanExecuteChanged();
                return;
            }

            var selectedPortalObject = m_PortalObjectRepository.Get(portalObject => portalObject == primarySelection).FirstOrDefault();

            // The container is assigned and Build re-queried only when it differs from the current
            // SelectedDevice.
            if (SelectedDevice != m_WorkspaceService.GetContainerForItem(selectedPortalObject))
            {
                SelectedDevice = m_WorkspaceService.GetContainerForItem(selectedPortalObject);
                m_BuildCommand.RaiseCanExecuteChanged();
            }

            // Runs even when the device did not change. Each time the observer is rebuilt for the
            // current buildable, so Build follows its IsBuildRequired.
            var buildable = SelectedDevice?.Model.PortalObject as IBuildable;
            if (buildable != null)
            {
                m_IsBuildRequiredPropertyObserver = new PropertyObserver<IBuildable>(buildable).RegisterHandler(b => b.IsBuildRequired, b => m_BuildCommand.RaiseCanExecuteChanged());
            }

            // Select-image is re-queried on every non-empty selection change.
            m_SelectImageCommand.RaiseCanExecuteChanged();
        }

        public void ProjectOpened()
        {
            m_GlobalCommands.ProductCatalogToolState.RaiseCanExecuteChanged();
            m_GlobalCommands.PropertyGridToolState.RaiseCanExecuteChanged();

            // The name is set before the path, because the name setter may rewrite the old path;
            // the path is then overwritten below anyway.
            ProjectName = m_ProjectPropertiesService.ProjectName;

            m_GlobalCommands.ProjectExplorerToolState.RaiseCanExecuteChanged();
            m_GlobalCommands.ScanNetworkToolState.RaiseCanExecuteChanged();

            if (!string.IsNullOrEmpty(m_ProjectPropertiesService.ProjectPath))
            {
                ProjectPath = Path.GetDirectoryName(m_ProjectPropertiesService.ProjectPath);
                if (ProjectPath == null
                    || !ProjectPath.EndsWith(ProjectName))
                {
                    // GetDirectoryName returns null for a root path, in which case the default
                    // project folder is used as the parent.
                    ProjectPath = Path.Combine(ProjectPath ?? GetDefaultProjectPath(), ProjectName);
                }
            }
            else
            {
                // An unsaved project gets the default project folder, whose trailing separator
                // makes later name edits append a subfolder.
                ProjectPath = GetDefaultProjectPath();
            }
        }

        /// <summary>
        /// Part of the project-aware callbacks; nothing needs to happen here before a close.
        /// </summary>
        public void ProjectClosing()
        {
        }

        /// <summary>
        /// Re-queries the same tool-state commands as ProjectOpened, but leaves ProjectName and
        /// ProjectPath as they were.
        /// </summary>
        public void ProjectClosed()
        {
            m_GlobalCommands.ProductCatalogToolState.RaiseCanExecuteChanged();
            m_GlobalCommands.PropertyGridToolState.RaiseCanExecuteChanged();
            m_GlobalCommands.ProjectExplorerToolState.RaiseCanExecuteChanged();
            m_GlobalCommands.ScanNetworkToolState.RaiseCanExecuteChanged();
        }

        private void OpenExternalToolsSettings()
        {
            m_ExternalToolsService.ShowExternalToolsSettings();
        }

        /// <summary>
        /// Each call shows a new settings view model built over the project properties service.
        /// </summary>
        private void OpenProjectSettings()
        {
            m_UIVisualizerService.ShowDialog(ApplicationTexts.OpenProjectSettings, new ProjectSettingsViewModel(m_ProjectPropertiesService));
        }

        private void OpenVnc()
        {
            m_VncService.OpenVncInDocumentWindow();
        }

        /// <summary>
        /// Undo and redo always act on whichever undo service is active at the moment of the call.
        /// </summary>
        private void Undo()
        {
            m_UndoManager.ActiveUndoService.Undo();
        }

        private void Redo()
        {
            m_UndoManager.ActiveUndoService.Redo();
        }

        /// <summary>
        /// Starts the help file only when it exists and otherwise shows a fixed error text.
        /// </summary>
        private void Help()
        {
            if (File.Exists(ApplicationTexts.HelpFilePath))
            {
                Process.Start(ApplicationTexts.HelpFilePath);
            }
            else
            {
                m_MessageBoxService.ShowError("An error occurred while opening the help file");
            }
        }

        /// <summary>
        /// Both flags are raised because any history change can affect undo and redo availability.
        /// </summary>
        private void UndoManagerUndoChanged(object sender, EventArgs e)
        {
            FirePropertyChanged(() => IsUndoEnabled);
            FirePropertyChanged(() => IsRedoEnabled);
        }

        /// <summary>
        /// The loop index is copied into a local so each lambda captures its own value; the for
        /// variable itself is shared across iterations. Entry i undoes i + 1 units, so the third
        /// description (index 2) undoes three.
        /// </summary>
        private void UpdateUndoCommands()
        {
            UndoCommands.Clear();

            var descriptions = m_UndoManager.ActiveUndoService.UndoDescriptions();
            for (var index = 0; index < descriptions.Count; index++)
            {
                var undoStackIndex = index;
                var command = new UndoUnitCommand(descriptions[undoStackIndex], () => m_UndoManager.ActiveUndoService.Undo(undoStackIndex + 1));
                UndoCommands.Add(command);
            }
        }

        /// <summary>
        /// Returns the Documents folder plus the brand's project folder with a trailing separator.
        /// The ProjectName setter reads that separator as "append the name".
        /// </summary>
        private string GetDefaultProjectPath()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                ApplicationBrandTexts.DefaultProjectPath) +
                   Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// First throws InvalidOperationException when the main region holds no view of type T.
        /// </summary>
        private void ActivateMainRegionView<T>()
        {
            var mainRegion = m_RegionManager.Regions[RegionName.Main];
            var view = mainRegion.Views.OfType<T>().First();
            mainRegion.Activate(view);
        }

        /// <summary>
        /// Uses a WinForms save dialog with the archive filter. Cancelling stops here, and an
        /// existing file is replaced only after a Yes answer.
        /// </summary>
        private async Task CreateArchiveAsync()
        {
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog
            {
                DefaultExt = ApplicationBrandTexts.PortalArchiveExtension,
                Filter = ApplicationBrandTexts.PortalArchiveFilter
            };

            if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            if (File.Exists(saveFileDialog.FileName))
            {
                if (m_MessageBoxService.ShowYesNo(ApplicationTexts.CreateArchiveFileExsists, CustomDialogIcons.Question)
                    != CustomDialogResults.Yes)
                {
                    return;
                }

                // The existing file is deleted here, before the unnamed-project confirmation
                // below.
                File.Delete(saveFileDialog.FileName);
            }

            // An unnamed project must be confirmed for saving first; declining cancels the export.
            if (!m_ProjectPropertiesService.HasProjectName)
            {
                if (!await m_ProjectOperationsService.ConfirmSaveNewProjectAsync())
                {
                    return;
                }
            }

            // The project is saved first, and the archive is created only after that save task
            // completes, through Then. The progress dialog tracks the combined task, and
            // IncludeRestorePoints is read at this point.
            m_ProgressService.ShowProgress(new ProgressInformation(ApplicationTexts.ProjectArchive, ApplicationTexts.CreatingProjectArchive,
                                                                   ApplicationTexts.ProjectArchiveError,
                                                                   m_ProjectOperationsService.SaveProjectAsync().Then(() =>
                                                                   m_ProjectArchiveService.CreateArchiveAsync(saveFileDialog.FileName, true,
                                                                                                              IncludeRestorePoints)), true));

            IsApplicationMenuOpen = false;
        }

        /// <summary>
        /// Follows the same order as OpenProjectAsync but with the archive filter: choose a file,
        /// close the current project, then load.
        /// </summary>
        private async Task OpenProjectArchiveAsync()
        {
            try
            {
                m_LoggerFacade.Info("Opening project archive");

                m_OpenFileService.InitialDirectory = GetDefaultProjectPath();
                m_OpenFileService.FileName = null;
                m_OpenFileService.Filter = ApplicationBrandTexts.PortalArchiveFilter;

                if (m_OpenFileService.ShowDialog(null) != true)
                {
                    return;
                }

                if (!await CloseProjectAsync())
                {
                    return;
                }

                try
                {
                    // OpenProjectArchive loads synchronously and also closes the application menu.
                    OpenProjectArchive(m_OpenFileService.FileName);
                }
                catch (LoadException ex)
                {
                    var message = ApplicationTexts.OpenArchiveLoadFailed
                        .CurrentCultureFormat(ex.Message, ex.InnerException.Message);

                    m_LoggerFacade.Warning(message);
                    m_MessageBoxService.ShowError(message, ex.FileName);
                    return;
                }

                m_CloseCommand.RaiseCanExecuteChanged();
                ActivateMainRegionView<MainView>();
                IsApplicationMenuOpen = false;
            }
            catch (DeviceMissingException ex)
            {
                // A missing device shows an archive-specific error and returns to the start stage.
                // Other exceptions are logged and rethrown.
                m_MessageBoxService.ShowError($"{ApplicationTexts.OpenArchiveFailed}{Environment.NewLine}{ex.Message}", "Archive failed to load");
                m_BackstageService.OpenStartStage();
            }
            catch (Exception exception)
            {
                m_LoggerFacade.Error("Opening project archive failed", exception);
                throw;
            }
        }

        /// <summary>
        /// Export needs a non-empty ProjectPath, which ProjectOpened fills from the service or the
        /// default folder.
        /// </summary>
        private bool CanCreateArchive()
        {
            return !string.IsNullOrEmpty(ProjectPath);
        }

        /// <summary>
        /// Hands the path to the archive service and closes the menu; the callers handle errors and
        /// refresh the UI.
        /// </summary>
        private void OpenProjectArchive(string archivePath)
        {
            m_ProjectArchiveService.OpenArchive(archivePath);
            IsApplicationMenuOpen = false;
        }

        private bool CanOpenProjectArchive()
        {
            return true;
        }
    }
}
