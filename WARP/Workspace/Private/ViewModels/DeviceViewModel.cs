/*
 * Presents one workspace device as an item on the designer canvas that can be moved, connected,
 * built, browsed and viewed over VNC. The constructor checks which optional capabilities the
 * device's portal object has: buildable, remote control, issues, device ports. It wires up only
 * the observers and commands each capability allows. For build and regenerate it substitutes
 * commands that do nothing. Property observers, the display-mode event, solution-part events and
 * the issue collection event all turn model changes into property-change notifications for
 * bindings. Most properties read through to the WorkspaceDevice or its portal object, while Width
 * and Height are kept locally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.AutomationSolution.ViewModels;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Commands;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Devices.ExternalResources;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Issues;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Menu;
using TelriRa.AutomationPortal.Api.Notifications;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.Workspace;
using TelriRa.AutomationPortal.Builder;
using TelriRa.AutomationPortal.DeviceVersionSelection;
using TelriRa.AutomationPortal.Import;
using TelriRa.AutomationPortal.RemoteControl.Vnc;
using TelriRa.AutomationPortal.Workspace;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using TelriRa.CommonSystemServices.Assertion;
using TelriRa.Localization;
using Cinch;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    /// <summary>
    /// The base class is constructed with the WorkspaceDevice. The solution handlers compare
    /// incoming events against the base class's Model.PortalObject to decide whether an event
    /// concerns this device.
    /// </summary>
    internal class DeviceViewModel : WorkSpaceDesignerItemViewModel, IDeviceViewModel, IMovableItem, IConnectableWorkspaceItem
    {
        private readonly IMessageBoxService _messageBoxService;
        private readonly IImportExternalProjectService _importExternalProjectService;
        private readonly INotificationsService _notificationsService;
        private readonly IWorkspaceDisplayModeService _workspaceDisplayModeService;
        private readonly WorkspaceDevice _workspaceDevice;
        private readonly IVncService _vncService;
        private readonly IRepository<IPortalObject> _dataRepository;
        private readonly ISolutionsService _solutionsService;
        private readonly IBrowserService _browserService;
        private readonly IGlobalCommands _globalCommands;
        private readonly IModelBaseRepository _modelBaseRepository;
        private readonly IUpgradeDeviceService _upgradeDeviceService;
        private readonly IBuildable _buildable;
        private readonly ISupportsRemoteControl _supportsRemoteControl;
        /// <summary>
        /// These observers stay referenced for the lifetime of the view model. The ones tied to an
        /// optional capability stay null when the portal object lacks it: build state needs
        /// IBuildable, port lists need IDevicePortalObject, and Ethernet ports need
        /// DevicePortalObject.
        /// </summary>
        private readonly PropertyObserver<IBuildable> _buildObserver;
        private readonly PropertyObserver<IPortalObject> _portalObjectObserver;
        private readonly PropertyObserver<IDevicePortalObject> _devicePortalObjectObserver;
        private readonly PropertyObserver<IDevicePortalObject> _ethernetPortsObserver;
        private readonly IEnumerable<IExternalToolViewModel> _externalTools;
        private readonly IEnumerable<ExternalResourceViewModel> _externalResources;
        /// <summary>
        /// Holds one DeviceSolutionViewModel per parent solution. It is only modified while holding
        /// _solutionsCollectionLock.
        /// </summary>
        private readonly ICollection<DeviceSolutionViewModel> _solutionsCollection;
        private readonly ICollection<IssueContext> _portalObjectIssues;
        private readonly IAsyncCommand<Type[]> _buildCommand;
        private readonly IAsyncCommand _regenerateCommand;
        private readonly ICommand _importExternalProjectCommand;
        private readonly ICommand _connectToVncInNewTabCommand;
        private readonly ICommand _deployCommand;
        private readonly ICommand _retrieveCommand;
        private readonly ICommand _redisplayIssuesCommand;
        /// <summary>
        /// A deferred, filtered sequence over an array built once in the constructor. Port
        /// visibility is checked again each time it is enumerated.
        /// </summary>
        private IEnumerable<FullyCreatedConnectorViewModel> _connectors;

        /// <summary>
        /// This lock is registered with WPF collection synchronization and is also taken by the
        /// solution-part handlers. Binding reads and event-driven writes are therefore serialized
        /// on the same object.
        /// </summary>
        private readonly object _solutionsCollectionLock = new object();
        private readonly IEnumerable<IContextMenuItemViewModelsProvider> _contextMenuItemViewModelsProviders;
        private readonly PropertyObserver<IPortalObject> _newerDeviceVersionExistsObserver;
        private readonly PropertyObserver<IPortalObject> _nameObserver;

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This class does no much, please refactor.")]
        public DeviceViewModel(
            ILoggerFacade logger,
            IMessageBoxService messageBoxService,
            IWorkspaceDisplayModeService workspaceDisplayModeService,
            IFullyCreatedConnectorViewModelProvider connectorViewModelProvider,
            IExternalToolViewModelProvider externalToolViewModelProvider,
            IExternalResourceViewModelProvider externalResourceViewModelProvider,
            WorkspaceDevice workspaceDevice,
            IBuildCommandProvider buildCommandProvider,
            IVncService vncService,
            IRepository<IPortalObject> dataRepository,
            ISolutionsService solutionsService,
            IBrowserService browserService,
            IGlobalCommands globalCommands,
            IModelBaseRepository modelBaseRepository,
            IUpgradeDeviceService upgradeDeviceService,
            IImportExternalProjectService importExternalProjectService,
            INotificationsService notificationsService,
            [ImportMany] IEnumerable<IContextMenuItemViewModelsProvider> contextMenuItemViewModelsProviders)
            : base(workspaceDevice)
        {
            Assert.IsNotNull(logger, @"logger");
            Assert.IsNotNull(messageBoxService, @"messageBoxService");
            Assert.IsNotNull(workspaceDisplayModeService, @"workspaceDisplayModeService");
            Assert.IsNotNull(connectorViewModelProvider, @"connectorViewModelProvider");
            Assert.IsNotNull(externalToolViewModelProvider, @"externalToolViewModelProvider");
            Assert.IsNotNull(workspaceDevice, @"workspaceDevice");
            // The portal object is asserted because nearly every member below dereferences
            // _workspaceDevice.PortalObject without a null check.
            Assert.IsNotNull(workspaceDevice.PortalObject, @"workspaceDevice.Device");
            Assert.IsNotNull(buildCommandProvider, @"buildCommandProvider");
            Assert.IsNotNull(globalCommands, @"globalCommands");

            _messageBoxService = messageBoxService;
            _workspaceDisplayModeService = workspaceDisplayModeService;
            _workspaceDevice = workspaceDevice;
            _vncService = vncService;
            _dataRepository = dataRepository;
            _solutionsService = solutionsService;
            _browserService = browserService;
            _globalCommands = globalCommands;
            _modelBaseRepository = modelBaseRepository;
            _upgradeDeviceService = upgradeDeviceService;
            _importExternalProjectService = importExternalProjectService;
            _notificationsService = notificationsService;
            _contextMenuItemViewModelsProviders = contextMenuItemViewModelsProviders;

            //-----------------------------------------
            // Build feature
            //-----------------------------------------
            _buildable = workspaceDevice.PortalObject as IBuildable;
            // Deletion uses the application-wide Delete command. IsDeleteEnabled asks that shared
            // command rather than any per-device state.
            DeleteCommand = globalCommands.Delete;

            //-----------------------------------------
            // Create build observer, which updates UI when device state changes
            //-----------------------------------------
            if (_buildable != null)
            {
                // Relays the buildable's IsBuildRequired, IsBuilding and IsLocked changes as
                // changes of this view model's same-named properties, so the build indicators
                // update while a build runs.
                _buildObserver = new PropertyObserver<IBuildable>(_buildable)
                    .RegisterHandler(x => x.IsBuildRequired, x => FirePropertyChanged(() => IsBuildRequired))
                    .RegisterHandler(x => x.IsBuilding, x => FirePropertyChanged(() => IsBuilding))
                    .RegisterHandler(x => x.IsLocked, x => FirePropertyChanged(() => IsLocked));
            }

            // IsLocked is also observed on the portal object itself, so lock changes are reported
            // even when the object is not buildable.
            _portalObjectObserver = new PropertyObserver<IPortalObject>(workspaceDevice.PortalObject)
                .RegisterHandler(x => x.IsLocked, x => FirePropertyChanged(() => IsLocked));

            _supportsRemoteControl = workspaceDevice.PortalObject as ISupportsRemoteControl;
            if (_supportsRemoteControl != null)
            {
                // The VNC command is only created for remote-control devices. For any other device
                // ConnectToVncInNewTabCommand returns null, and the action can dereference
                // _supportsRemoteControl without checking.
                _connectToVncInNewTabCommand = new DelegateCommand(ConnectToVncInNewTabCommandAction);
            }

            OpenInBrowserCommand = new DelegateCommand(OpenInBrowserCommandAction);
            OpenInInternalBrowserCommand = new DelegateCommand(OpenInInternalBrowserCommandAction);
            OpenInExternalBrowserCommand = new DelegateCommand(OpenInExternalBrowserCommandAction);

            //------------------------------------------
            // Synchronization between collection update and collection usage.
            //------------------------------------------
            _solutionsCollection = new ObservableCollection<DeviceSolutionViewModel>();
            // Lets WPF bindings read the solutions collection while solution-part events add or
            // remove entries under the same lock.
            BindingOperations.EnableCollectionSynchronization(_solutionsCollection, _solutionsCollectionLock);

            //-----------------------------------------
            // Issue feature
            //-----------------------------------------
            var haveIssues = workspaceDevice.PortalObject as IHaveIssues;
            if (haveIssues != null)
            {
                _portalObjectIssues = haveIssues.Issues;
                // Any add, remove or reset on the model's issue list re-raises IssuesExist. The
                // redisplay command is only created when the object has issues; otherwise
                // RedisplayIssuesCommand is null.
                haveIssues.Issues.CollectionChanged += HandleIssuesCollectionChange;
                _redisplayIssuesCommand = new DelegateCommand(() => RedisplayIssues(haveIssues));
            }

            // The workspace-wide mode feeds the DisplayMode getter, so every mode switch must
            // re-notify it.
            _workspaceDisplayModeService.ModeChanged += (_, _) => FirePropertyChanged(() => DisplayMode);

            // ToArray calls the connector provider exactly once per communication port. The array
            // index therefore matches the port's position in CommunicationPorts, which the filter
            // below relies on.
            var connectors = DuplicateConnectorViewModelForConnectionPorts(connectorViewModelProvider).ToArray();
            // Keeps the connector at index i only if port i is Visible. For example, ports A
            // visible, B hidden and C visible yield the connectors for A and C. A portal object
            // that is not an IDevicePortalObject yields none.
            _connectors = connectors.Where((b, index) => _workspaceDevice.PortalObject is IDevicePortalObject device && device.CommunicationPorts.ElementAt(index).Visible);

            // Changes to NewerDeviceVersionExists and Name made directly on the model, not through
            // this view model's setter, still reach the bindings.
            _newerDeviceVersionExistsObserver = new PropertyObserver<IPortalObject>(workspaceDevice.PortalObject)
                .RegisterHandler(x => x.NewerDeviceVersionExists, _ => FirePropertyChanged(() => NewerDeviceVersionExists));

            _nameObserver = new PropertyObserver<IPortalObject>(workspaceDevice.PortalObject)
                .RegisterHandler(x => x.Name, _ => FirePropertyChanged(() => Name));

            //---------------------------------------
            // Communication ports monitoring
            //---------------------------------------
            if (PortalObject is IDevicePortalObject)
            {
                // A replaced CommunicationPorts list only re-raises CustomPorts. Ethernet port
                // changes are observed separately further down.
                _devicePortalObjectObserver = new PropertyObserver<IDevicePortalObject>((IDevicePortalObject)PortalObject)
                    .RegisterHandler(b => b.CommunicationPorts, _ => FirePropertyChanged(() => CustomPorts));
            }

            // Deferred: each enumeration calls the resource provider again for every resource and
            // sorts the results by DisplayName. HasExternalResources also enumerates it.
            _externalResources = workspaceDevice.PortalObject.Device.ExternalResources
                .Select(resource => externalResourceViewModelProvider.Provide(resource, _workspaceDevice.PortalObject))
                .OrderBy(resource => resource.DisplayName);

            //--------------------------
            // Build device command.
            //--------------------------
            _buildCommand = _buildable != null ? (IAsyncCommand<Type[]>)buildCommandProvider.ProvideGenerateCommand(() => new[] { _buildable }) : new AsyncDelegateCommand<Type[]>(_ => { return Task.Delay(0); });

            //--------------------------
            // Regenerate device command.
            //--------------------------
            _regenerateCommand = _buildable != null ? buildCommandProvider.ProvideRegenerateCommand(() => new[] { _buildable }) : new AsyncDelegateCommand(() => { return Task.Delay(0); });

            // Each tool view model receives _buildCommand, so that command has to be assigned
            // before this line. This query is deferred too, so every enumeration creates new tool
            // view models.
            _externalTools = workspaceDevice.PortalObject.Device.ExternalTools.Select(tool => externalToolViewModelProvider.Provide(tool, _buildCommand));

            //-------------------------
            // Deploy and Retrieve commands.
            //-------------------------
            if (workspaceDevice.PortalObject is DevicePortalObject devicePortalObject)
            {
                // Deploy and retrieve are bound to the device's Ethernet ports. When the object is
                // not buildable they become commands that do nothing. For portal objects that are
                // not DevicePortalObject both stay null.
                _deployCommand = _buildable != null ? buildCommandProvider.ProvideDeployCommand(devicePortalObject.EthernetPorts, () => new[] { _buildable }) : new AsyncDelegateCommand(() => { return Task.Delay(0); });
                _retrieveCommand = _buildable != null ? buildCommandProvider.ProvideRetrieveCommand(devicePortalObject.EthernetPorts, () => new[] { _buildable }) : new AsyncDelegateCommand(() => { return Task.Delay(0); });

                //-------------------------
                // Solutions feature.
                //-------------------------
                var solutionParts = _solutionsService.GetReferencedSolutionParts(devicePortalObject);
                // Loads the solution parts that already reference this device. Parts added or
                // removed later arrive through the SolutionPartAdded and SolutionPartRemoved
                // subscriptions at the end of the constructor.
                foreach (var solutionPart in solutionParts)
                {
                    HandleSolutionPartLink(solutionPart);
                }

                //--------------------------
                // Monitor the amount of ethernet ports.
                //--------------------------
                _ethernetPortsObserver = new PropertyObserver<IDevicePortalObject>(devicePortalObject)
                    .RegisterHandler(b => b.EthernetPorts, _ => FirePropertyChanged(() => EthernetPorts));
            }

            //--------------------------
            // Change device version command.
            //--------------------------
            ChangeDeviceVersionCommand = new DelegateCommand(
                () => ApplyDeviceVersionChange(PortalObject),
                () => CanApplyDeviceVersionChange(PortalObject)
            );

            // The solutions service raises these for any device; the handlers filter by portal
            // object before touching the collection.
            _solutionsService.SolutionPartAdded += HandleSolutionPartAdded;
            _solutionsService.SolutionPartRemoved += HandleSolutionPartRemoved;
            _importExternalProjectCommand = new DelegateCommand(ApplyImportExternalProjectCommand);

            // The device tile has a fixed size of 85 by 85, and CanResize reports false.
            Width = 85;
            Height = 85;
        }

        /// <summary>
        /// Opens the device URL in the internal browser. When no address can be built, it shows an
        /// error notification on the device instead of opening anything.
        /// </summary>
        private void OpenInInternalBrowserCommandAction()
        {
            string uriString = UriString;

            if (string.IsNullOrWhiteSpace(uriString))
            {
                ShowMissingIpErrorNotification();
                return;
            }

            _browserService.OpenInternal(new Uri(uriString));
        }

        private void OpenInExternalBrowserCommandAction()
        {
            string uriString = UriString;

            if (string.IsNullOrWhiteSpace(uriString))
            {
                ShowMissingIpErrorNotification();
                return;
            }

            _browserService.OpenExternal(new Uri(uriString));
        }

        /// <summary>
        /// Attaches an error-type notification to this device's portal object. It is used by both
        /// the internal and the external browser actions when UriString is empty or whitespace.
        /// </summary>
        private void ShowMissingIpErrorNotification()
        {
            _notificationsService.Notify(PortalObject, ApplicationTexts.IPAddressMissingHeader, ApplicationTexts.IPAddressMissingText, IssueType.Error);
        }

        // Reflects the underlying model.
        public WorkspaceDevice WorkspaceDevice => _workspaceDevice;

        /// <summary>
        /// The setter writes straight through to the portal object and skips both the write and the
        /// notification when the value is unchanged.
        /// </summary>
        public string Name
        {
            // reflects the underlying model.
            get
            {
                return _workspaceDevice.PortalObject.Name;
            }

            set
            {
                if (_workspaceDevice.PortalObject.Name == value)
                {
                    return;
                }

                _workspaceDevice.PortalObject.Name = value;

                FirePropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// Returns a new command instance on each read. The command's parameter is the Brush to
        /// apply as the font brush.
        /// </summary>
        public ICommand NameChanged => new DelegateCommand<Brush>(ChangeFontBrush);

        /// <summary>
        /// Stored on the portal object, so the brush travels with the model rather than with this
        /// view model.
        /// </summary>
        public Brush FontBrush
        {
            get
            {
                return _workspaceDevice.PortalObject.FontBrush;
            }

            set
            {
                if (_workspaceDevice.PortalObject.FontBrush == value)
                {
                    return;
                }

                _workspaceDevice.PortalObject.FontBrush = value;

                FirePropertyChanged(() => FontBrush);
            }
        }

        public ICommand ConnectToVncInNewTabCommand
        {
            get
            {
                return _connectToVncInNewTabCommand;
            }
        }

        public ICommand DeleteCommand { get; private set; }

        public ICommand BuildCommand
        {
            get
            {
                return _buildCommand;
            }
        }

        public ICommand RegenerateCommand
        {
            get
            {
                return _regenerateCommand;
            }
        }

        public ICommand DeployCommand
        {
            get
            {
                return _deployCommand;
            }
        }

        public ICommand RetrieveCommand
        {
            get
            {
                return _retrieveCommand;
            }
        }

        public ICommand RedisplayIssuesCommand
        {
            get
            {
                return _redisplayIssuesCommand;
            }
        }

        public ICommand ChangeDeviceVersionCommand { get; private set; }

        public ICommand OpenInBrowserCommand { get; private set; }

        public ICommand OpenInInternalBrowserCommand { get; private set; }

        public ICommand OpenInExternalBrowserCommand { get; private set; }

        public ICommand ImportExternalProjectCommand => _importExternalProjectCommand;

        public bool CanImportExternalProjects => _importExternalProjectService.CanImportProject(PortalObject);

        /// <summary>
        /// Selection forces the detailed view. For example, with the workspace in Normal mode an
        /// unselected device shows Normal and the selected one shows Detailed. In Detailed mode
        /// every device shows Detailed.
        /// </summary>
        public DisplayMode DisplayMode
        {
            get
            {
                var workspaceDisplayMode = _workspaceDisplayModeService.Mode;
                if ((workspaceDisplayMode == DisplayMode.Detailed) || IsSelected)
                {
                    return DisplayMode.Detailed;
                }

                return DisplayMode.Normal;
            }
        }

        /// <summary>
        /// Selection feeds DisplayMode, so every selection change re-notifies it after the base
        /// property has been updated.
        /// </summary>
        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                base.IsSelected = value;
                FirePropertyChanged(() => DisplayMode);
            }
        }

        public string VncIpAddress
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Indicates if panel is visible or not.
        /// </summary>
        public bool ConnectToVnc
        {
            get { return GetValue<bool>(); }

            // ShowVncControl depends on this value, so its notification is raised right after the
            // stored value changes.
            set
            {
                SetValue(value);
                FirePropertyChanged(() => ShowVncControl);
            }
        }

        /// <summary>
        /// The VNC panel stays visible while a connection attempt is under way, as well as after
        /// ConnectToVnc is set.
        /// </summary>
        public bool ShowVncControl => VncConnectingInProgress || ConnectToVnc;

        /// <summary>
        /// True if the device failed connecting the vnc client.
        /// </summary>
        public bool VncConnectFailed
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// True as long as the connection process is ongoing.
        /// </summary>
        public bool VncConnectingInProgress
        {
            get { return GetValue<bool>(); }

            // Also re-notifies ShowVncControl, which ORs this flag with ConnectToVnc.
            set
            {
                SetValue(value);
                FirePropertyChanged(() => ShowVncControl);
            }
        }

        /// <summary>
        /// Reports true while a build is running as well as when one is pending. Devices that are
        /// not buildable report false.
        /// </summary>
        public bool IsBuildRequired
        {
            get
            {
                switch (_buildable)
                {
                    case null:
                        return false;
                    default:
                        return _buildable.IsBuildRequired || _buildable.IsBuilding;
                }
            }
        }

        public bool IsBuilding
        {
            get
            {
                if (_buildable == null)
                {
                    return false;
                }

                return _buildable.IsBuilding;
            }
        }

        /// <summary>
        /// False both for devices without an issue collection and for devices whose collection is
        /// empty.
        /// </summary>
        public bool IssuesExist
        {
            get
            {
                if (_portalObjectIssues == null)
                {
                    return false;
                }

                return _portalObjectIssues.Count > 0;
            }
        }

        public bool NewerDeviceVersionExists => PortalObject.NewerDeviceVersionExists;

        /// <summary>
        /// A new Uri is built on every read from the model's ImageUri. The Uri constructor rejects
        /// relative or malformed strings.
        /// </summary>
        public Uri Image
        {
            get
            {
                return new Uri(_workspaceDevice.PortalObject.ImageUri);
            }
        }

        public string ModelName
        {
            get
            {
                return _workspaceDevice.PortalObject.Device.Name;
            }
        }

        public IEnumerable<FullyCreatedConnectorViewModel> Connectors => _connectors;

        /// <summary>
        /// Requires remote-control support and at least one Ethernet port. Every port's IPAddress
        /// is later passed to the VNC service.
        /// </summary>
        public bool CanConnectToVnc
        {
            get
            {
                return _supportsRemoteControl != null && _supportsRemoteControl.EthernetPorts.Any();
            }
        }

        public IEnumerable<IExternalToolViewModel> ExternalTools => _externalTools;

        /// <summary>
        /// The first two tools are exposed separately as FirstExternalTool and SecondExternalTool,
        /// so the context menu lists the rest. For example, five tools give three menu entries.
        /// </summary>
        public IEnumerable<IExternalToolViewModel> ExternalToolsContextMenu => _externalTools.Skip(2);
        public bool IsBuildable => _workspaceDevice.PortalObject is IBuildable;
        public bool IsDeployable => _workspaceDevice.PortalObject is IBuildable;
        public bool SupportsVnc => _workspaceDevice.PortalObject is ISupportsRemoteControl;

        /// <summary>
        /// Builds a new list on every read. It holds the enabled IpSuiteClient Ethernet ports, then
        /// the enabled serial ports, then the enabled custom ports, in that order.
        /// </summary>
        public List<ICommunicationPort> CommunicationPorts => EthernetPorts.Concat<ICommunicationPort>(SerialPorts).Concat(CustomPorts).Where(b => b.Enabled).ToList();

        /// <summary>
        /// Only enabled ports of type IpSuiteClient are included. Devices that are not
        /// IDevicePortalObject get an empty list.
        /// </summary>
        public List<EthernetPort> EthernetPorts
        {
            get
            {
                if (_workspaceDevice.PortalObject is IDevicePortalObject devicePortalObject)
                {
                    return devicePortalObject.EthernetPorts.Where(b => b.Enabled && b.EthernetPortType == EthernetPortType.IpSuiteClient).ToList();
                }

                return new List<EthernetPort>();
            }
        }

        public List<SerialPort> SerialPorts
        {
            get
            {
                if (_workspaceDevice.PortalObject is IDevicePortalObject devicePortalObject)
                {
                    return devicePortalObject.SerialPorts.Where(b => b.Enabled).ToList();
                }

                return new List<SerialPort>();
            }
        }

        /// <summary>
        /// Custom ports are taken from the general CommunicationPorts list by type, not from a
        /// dedicated list.
        /// </summary>
        public List<CustomPort> CustomPorts
        {
            get
            {
                if (_workspaceDevice.PortalObject is IDevicePortalObject devicePortalObject)
                {
                    return devicePortalObject.CommunicationPorts.OfType<CustomPort>().Where(b => b.Enabled).ToList();
                }

                return new List<CustomPort>();
            }
        }

        /// <summary>
        /// True when any port that is a CommunicationPort has at least one protocol with
        /// UsesStationNumber set. The ports come from the enabled list above.
        /// </summary>
        public bool StationNumberVisible => CommunicationPorts.OfType<CommunicationPort>().Any(b => b.Protocols.Any(b => b.UsesStationNumber));

        /// <summary>
        /// Scan a device to check if a URL can be constructed toward it.
        /// </summary>
        /// <returns>True if a URL can be constructed towards the device, false otherwise.</returns>
        public bool CanOpenInBrowser
        {
            // An explicit browsable URL takes precedence. Otherwise any IpSuiteClient Ethernet
            // port is enough, even one whose IPAddress is empty; the browser actions handle that
            // case when they find UriString empty.
            get
            {
                var hasBrowsableAddress = _workspaceDevice.PortalObject as IHasBrowsableAddress;

                if (hasBrowsableAddress is not null)
                    return !string.IsNullOrWhiteSpace(hasBrowsableAddress.Url);

                var devicePortalObject = _workspaceDevice.PortalObject as DevicePortalObject;

                if (devicePortalObject is null)
                    return false;

                return devicePortalObject.EthernetPorts.Any(b => b.EthernetPortType == EthernetPortType.IpSuiteClient);
            }
        }

        /// <summary>
        /// Take the first Ethernet port of a device and build a full url of
        /// it like http://192.168.1.120 .
        /// If the device does not have any Ethernet port, a string.Empty
        /// will be returned instead.
        /// </summary>
        /// <returns>An url toward the device or string.Empty.</returns>
        private string UriString
        {
            // Follows the same precedence as CanOpenInBrowser: a non-null browsable Url is
            // returned as is. Otherwise the IPAddress of the first IpSuiteClient Ethernet port is
            // prefixed with the plain http scheme. A missing port or a blank address gives
            // string.Empty.
            get
            {
                var hasBrowsableAddress = _workspaceDevice.PortalObject as IHasBrowsableAddress;
                var devicePortalObject = _workspaceDevice.PortalObject as DevicePortalObject;

                if (hasBrowsableAddress is not null)
                    return hasBrowsableAddress.Url;

                if (devicePortalObject is null)
                    return string.Empty;

                var firstEthernetPort = devicePortalObject.EthernetPorts.FirstOrDefault(b => b.EthernetPortType == EthernetPortType.IpSuiteClient);

                if (firstEthernetPort is null || string.IsNullOrWhiteSpace(firstEthernetPort.IPAddress))
                    return string.Empty;

                return @"http://" + firstEthernetPort.IPAddress;
            }
        }

        /// <summary>
        /// The solutions that this device belongs to.
        /// </summary>
        public ICollection<DeviceSolutionViewModel> Solutions => _solutionsCollection;

        public IEnumerable<ExternalResourceViewModel> ExternalResources => _externalResources;

        public bool HasExternalResources => _externalResources.Any();

        /// <summary>
        /// Width and Height are stored in the view model's own value store rather than on the
        /// WorkspaceDevice. The constructor fixes them at 85.
        /// </summary>
        public double Width
        {
            get
            {
                return GetValue<double>();
            }

            set
            {
                SetValue(value);
            }
        }

        public double Height
        {
            get
            {
                return GetValue<double>();
            }

            set
            {
                SetValue(value);
            }
        }

        public bool CanResize => false;

        /// <summary>
        /// The position is read from and written to the WorkspaceDevice, so moving the tile updates
        /// the model directly. Unchanged values raise no notification.
        /// </summary>
        public double Left
        {
            get
            {
                return _workspaceDevice.Left;
            }

            set
            {
                if (_workspaceDevice.Left == value)
                {
                    return;
                }

                _workspaceDevice.Left = value;

                FirePropertyChanged(() => Left);
            }
        }

        public double Top
        {
            get
            {
                return _workspaceDevice.Top;
            }

            set
            {
                if (_workspaceDevice.Top == value)
                {
                    return;
                }

                _workspaceDevice.Top = value;

                FirePropertyChanged(() => Top);
            }
        }

        /// <summary>
        /// The model is written first, then the base setter runs with the same value, so the base
        /// class's handling of z-order still applies.
        /// </summary>
        public override int ZIndex
        {
            get
            {
                return _workspaceDevice.ZIndex;
            }

            set
            {
                _workspaceDevice.ZIndex = value;
                base.ZIndex = value;
            }
        }

        /// <summary>
        /// Builds a new menu list on every read, with one item per external tool. Each item uses
        /// the tool's open command, name and icon.
        /// </summary>
        public List<ContextMenuItemViewModel> ThirdPartyToolsContextMenuItemViewModels => new List<ContextMenuItemViewModel>(_externalTools.Select(b => new ContextMenuItemViewModel
        {
            Command = b.OpenToolCommand,
            Header = b.Name,
            ImageSource = b.IconImageSource
        }));

        /// <summary>
        /// Asks each imported provider whether it supports this portal object and flattens the
        /// items of those that do. The provider order decides the menu order.
        /// </summary>
        public List<ContextMenuItemViewModel> ContextMenuItems => new List<ContextMenuItemViewModel>(_contextMenuItemViewModelsProviders
            .Where(b => b.Supports(_workspaceDevice.PortalObject))
            .SelectMany(b => b.Provide(_workspaceDevice.PortalObject)));

        /// <summary>
        /// Each of these properties enumerates the deferred tools query again, so it can return a
        /// different view model instance on each read.
        /// </summary>
        public IExternalToolViewModel FirstExternalTool => ExternalTools.FirstOrDefault();

        public bool HasFirstExternalTool => FirstExternalTool is not null;

        public IExternalToolViewModel SecondExternalTool => ExternalTools.Skip(1).FirstOrDefault();

        public bool HasSecondExternalTool => SecondExternalTool is not null;

        /// <summary>
        /// Evaluated against the shared Delete command with a null parameter.
        /// </summary>
        public bool IsDeleteEnabled => DeleteCommand.CanExecute(null);

        public bool IsChangeDeviceVersionVisible => CanApplyDeviceVersionChange(PortalObject);

        /// <summary>
        /// The empty body replaces the base handler, so double-clicking a device runs no base
        /// action.
        /// </summary>
        protected override void MouseDoubleClick(EventToCommandArgs e)
        {
            return;
        }

        /// <summary>
        /// Creates a connector view model for each communication port of the device.
        /// </summary>
        private IEnumerable<FullyCreatedConnectorViewModel> DuplicateConnectorViewModelForConnectionPorts(IFullyCreatedConnectorViewModelProvider provider)
        {
            // Returns no connectors for objects that are not device portal objects. Otherwise it
            // returns one connector per communication port, in port order, using the port's name
            // and connector type.
            if (!(_workspaceDevice.PortalObject is IDevicePortalObject deviceModel))
                return Enumerable.Empty<FullyCreatedConnectorViewModel>();

            return deviceModel.CommunicationPorts
                .Select(b => provider.Provide(_workspaceDevice.PortalObject, b.PortName, b.ConnectorType) as FullyCreatedConnectorViewModel);
        }

        // helper for vnc implementation.
        private void ConnectToVncInNewTabCommandAction()
        {
            // Passes the IPAddress of every Ethernet port on the remote-control object to the VNC
            // service, which chooses among them.
            _vncService.OpenVncInDocumentWindowFromActiveIpAddress(_supportsRemoteControl.EthernetPorts.Select(b => b.IPAddress).ToArray());
        }

        /// <summary>
        /// A device solution part added.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Event with device solution part.</param>
        private void HandleSolutionPartAdded(
            object sender,
            SolutionPartEventArgs e)
        {
            // Does it belong to us?
            if (e.DevicePortalObject != Model.PortalObject)
            {
                return;
            }

            // Reached only for parts of this device. The shared helper groups the part under its
            // parent solution.
            HandleSolutionPartLink(e.SolutionPart);
        }

        // Helper to handle a newly added solution part.
        private void HandleSolutionPartLink(SolutionPart solutionPart)
        {
            // The lock guards both the lookup and the add, so two concurrent parts of the same new
            // solution cannot each create a solution entry.
            lock (_solutionsCollectionLock)
            {
                // handles a potentially new solution. If exists, add the solution part to it.
                var solution = _solutionsCollection.FirstOrDefault(b => b.SolutionPortalObject == solutionPart.ParentSolutionObject);

                // Parts are grouped by ParentSolutionObject. For example, two parts of solution S
                // produce one entry for S holding two parts, while a part of solution T adds a
                // second entry.
                if (solution == null)
                {
                    // It is a new one, create it.
                    solution = new DeviceSolutionViewModel(solutionPart.ParentSolutionObject, _workspaceDevice.PortalObject, _globalCommands, _dataRepository, _solutionsService, _messageBoxService);

                    // Add the solution part.
                    solution.SolutionParts.Add(solutionPart);
                    _solutionsCollection.Add(solution);
                }

                // Existed
                else
                {
                    // Add the solution part.
                    solution.SolutionParts.Add(solutionPart);
                }
            }
        }

        /// <summary>
        /// A device solution part removed.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Event with device solution part.</param>
        private void HandleSolutionPartRemoved(
            object sender,
            SolutionPartEventArgs e)
        {
            // Does it belong to us?
            if (e.DevicePortalObject != Model.PortalObject)
            {
                return;
            }

            // Same lock as the add path, so the lookup, the removal and the emptiness check happen
            // as one step.
            lock (_solutionsCollectionLock)
            {
                var solution = _solutionsCollection.FirstOrDefault(b => b.SolutionPortalObject == e.SolutionPart.ParentSolutionObject);

                if (solution != null)
                {
                    solution.SolutionParts.Remove(e.SolutionPart);

                    // A solution entry is dropped once its last part on this device has been
                    // removed.
                    if (solution.SolutionParts.Count == 0)
                    {
                        _solutionsCollection.Remove(solution);
                    }
                }
            }
        }

        /// <summary>
        /// Issue collection of the device model has been modified.
        /// </summary>
        /// <param name="sender">Device model</param>
        /// <param name="e">Event arg.</param>
        private void HandleIssuesCollectionChange(
            object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // Any change to the collection may change whether it is empty, so only IssuesExist is
            // re-raised.
            FirePropertyChanged(() => IssuesExist);
        }

        /// <summary>
        /// Clears the ignored state of every issue and re-adds it to the issue collection so that it is displayed again.
        /// </summary>
        /// <param name="haveIssues">The portal object holding the issues.</param>
        private void RedisplayIssues(IHaveIssues haveIssues)
        {
            // A snapshot is iterated because the loop removes and re-adds items in the live
            // collection.
            foreach (var issue in haveIssues.Issues.ToList())
            {
                issue.IsIgnored = false;
                var isResolved = issue.IsResolved;
                // Removing and then re-adding the issue raises collection-change events, which
                // re-raise IssuesExist through HandleIssuesCollectionChange.
                _portalObjectIssues.Remove(issue);
                _portalObjectIssues.Add(issue);
                // Writes back the IsResolved value read before the removal, so the issue ends with
                // the same resolved state it started with.
                issue.IsResolved = isResolved;
            }
        }

        private void ApplyDeviceVersionChange(IPortalObject model)
        {
            // Opens the version dialog for this portal object; what changes is decided inside the
            // upgrade service.
            _upgradeDeviceService.ShowUpgradeVersionDialog(model);

            FirePropertyChanged(string.Empty);
        }

        private bool CanApplyDeviceVersionChange(IPortalObject model)
        {
            // A locked device never offers a version change. Otherwise it is offered only when the
            // upgrade service lists at least one available version. The command's CanExecute and
            // IsChangeDeviceVersionVisible both use this result.
            if (IsLocked)
            {
                return false;
            }

            return _upgradeDeviceService.GetAvailableVersions(model).Any();
        }

        // helper for construct the base link
        private void OpenInBrowserCommandAction()
        {
            // Unlike the internal and external variants, an empty address here just returns
            // without showing a notification.
            string uriString = UriString;

            if (string.IsNullOrWhiteSpace(uriString))
            {
                return;
            }

            _browserService.Open(new Uri(uriString));
        }

        private void ApplyImportExternalProjectCommand()
        {
            // After importing, CanImportExternalProjects is re-raised, because whether another
            // import is allowed is asked again of the service.
            _importExternalProjectService.ImportCopy(PortalObject);
            FirePropertyChanged(() => CanImportExternalProjects);
        }

        /// <summary>
        /// The interface version exposes the same filtered connector sequence under the wider
        /// IConnectorViewModel type.
        /// </summary>
        IEnumerable<IConnectorViewModel> IConnectableWorkspaceItem.Connectors => _connectors;

        /// <summary>
        /// Routed through the FontBrush setter, so an unchanged brush raises no notification.
        /// </summary>
        private void ChangeFontBrush(Brush color)
        {
            FontBrush = color;
        }
    }
}
