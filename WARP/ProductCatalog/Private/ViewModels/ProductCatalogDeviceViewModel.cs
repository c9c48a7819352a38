/*
 * Represents one catalog device as a tree node and keeps its enabled state, display name, filter
 * result and commands in step with the workspace. The device creates portal objects through the
 * creator service, both when its create command runs and when a drag starts. The workspace
 * repository's change events turn creation off while a unique instance of a device with the same
 * name exists. Parent must be assigned before Name or IsMatch is read, because both read it
 * without a null check. The nested drag context starts highlighting drop targets and then sets
 * help text for each data object passed to Update.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Data;
using TelriRa.AutomationPortal.DeviceEditor;
using TelriRa.AutomationPortal.DocumentExplorer;
using TelriRa.AutomationPortal.Packages;
using TelriRa.AutomationPortal.Workspace;
using TelriRa.Common.DragDrop;
using TelriRa.CommonSystemServices.Assertion;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using Device = TelriRa.AutomationPortal.Api.Devices.Device;

namespace TelriRa.AutomationPortal.ProductCatalog.Private.ViewModels
{
    /// <summary>
    /// Represents device as a node in the <see cref="ProductCatalogTreeViewModel"/>.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Device={Name}")]
    internal class ProductCatalogDeviceViewModel : ProductCatalogItemViewModel, IPortalObjectCreator,
        IVisualFeedback
    {
        #region Fields

        private readonly IDevice _device;
        /// <summary>
        /// Called with the device id and true to get the IDevice that is handed to the creator
        /// service and to the device editor.
        /// </summary>
        private readonly Func<string, bool, IDevice> _getDevice;
        private readonly IWorkspaceService _workspaceService;
        private readonly IPortalObjectCreatorService _portalObjectCreatorService;
        private readonly IDocumentService _documentService;
        private readonly ICommand _createDeviceCommand;
        private readonly ICommand _editDeviceCommand;
        private readonly IRepository<IPortalObject> _workspaceRepository;
        /// <summary>
        /// Computed once in the constructor and never refreshed; holds "-" when no package lists
        /// this device id.
        /// </summary>
        private readonly string _latestPackageVersion;
        private readonly IDeviceInformationService _deviceInformationService;
        private readonly ILoggerFacade _logger;
        private bool _showPackageVersion;
        /// <summary>
        /// Read by Name and by the version filter, both of which dereference it directly.
        /// </summary>
        private ProductCatalogFolderViewModel _parent;

        #endregion

        #region Constructors

        public ProductCatalogDeviceViewModel(IDevice device, IPortalObjectCreatorService portalObjectCreatorService,
            Func<string, bool, IDevice> getDevice,
            IWorkspaceService workspaceService, IDocumentService documentService,
            IPackageService packageService, IRepository<IPortalObject> workspaceRepository,
            IDeviceInformationService deviceInformationService,
            ILoggerFacade logger) : base(device.Name)
        {
            // Only these four dependencies are asserted; the document, workspace, device
            // information services and logger are stored unchecked.
            Assert.IsNotNull(device);
            Assert.IsNotNull(getDevice);
            Assert.IsNotNull(portalObjectCreatorService);
            Assert.IsNotNull(workspaceRepository);
            _device = device;
            _getDevice = getDevice;
            _documentService = documentService;
            _workspaceService = workspaceService;
            _portalObjectCreatorService = portalObjectCreatorService;
            _workspaceRepository = workspaceRepository;
            // IsEnabled is recomputed only when this event fires, so until the first change it
            // keeps the true set at the end of the constructor.
            _workspaceRepository.CollectionChanged += OnWorkspaceRepositoryCollectionChanged;
            _createDeviceCommand = new AsyncDelegateCommand(OnCreateDeviceAsync, CanCreateDevice);
            _editDeviceCommand = new DelegateCommand(OnEditDevice, CanEditDevice);
            _deviceInformationService = deviceInformationService;
            _latestPackageVersion = CalculateLatestPackageVersion(packageService);
            _logger = logger;
            // Runs after both commands exist, so a change here can reach the create command's
            // RaiseCanExecuteChanged.
            IsEnabled = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="ICommand"/> that will create new instance of the device
        /// </summary>
        public ICommand CreateDeviceCommand
        {
            get { return _createDeviceCommand; }
        }

        /// <summary>
        /// Gets the <see cref="ICommand"/> that will open the device for editing
        /// </summary>
        public ICommand EditDeviceCommand
        {
            get { return _editDeviceCommand; }
        }

        /// <summary>
        /// Gets the device name taking account of whether to display the version
        /// </summary>
        public override string Name
        {
            get
            {
                string name = base.Name;
                // Example: base name "Motor", Version "2.1", all versions shown and
                // ShowPackageVersion true with package version "1.4" gives "Motor 2.1 (Version:
                // 1.4)".
                if (_parent.ShowLatestVersionOnly == false)
                {
                    name += " " + Version;
                }
                // ShowPackageVersion is a plain field with no change notification, so a new value
                // appears only when Name is read again.
                if (ShowPackageVersion)
                {
                    name += " (Version: " + _latestPackageVersion + ")";
                }
                return name;
            }
        }

        /// <summary>
        /// Gets whether the node is selected
        /// </summary>
        public override bool IsSelected
        {
            get { return base.IsSelected; }
            set
            {
                // Every set, even to the same value, pushes this device as the document context.
                base.IsSelected = value;
                OnIsSelectedChanged();
            }
        }

        /// <summary>
        /// Device title
        /// </summary>
        public string Title
        {
            get { return _device.Title; }
        }

        /// <summary>
        /// Device description
        /// </summary>
        public string Description
        {
            get { return _device.Description; }
        }

        /// <summary>
        /// Gets the image Uri
        /// </summary>
        public string CatalogImageUri
        {
            get { return _device.CatalogImageUri; }
        }

        /// <summary>
        /// Gets the image Uri
        /// </summary>
        public string DetailedImagePath
        {
            get { return _device.AbsoluteImageUri; }
        }

        /// <summary>
        /// Gets the id of the device
        /// </summary>
        public string Id => _device.Id;

        /// <summary>
        /// Gets the version of the device
        /// </summary>
        public string Version
        {
            get { return _device.Version; }
        }

        /// <summary>
        /// Gets or sets whether the device can be selected.
        /// </summary>
        public bool IsEnabled
        {
            get { return GetValue<bool>(); }
            set
            {
                // Skipping unchanged values avoids needless CanExecuteChanged notifications.
                if (value == IsEnabled)
                {
                    return;
                }
                SetValue(value);
                var command = CreateDeviceCommand as AsyncDelegateCommand;
                command?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Indicates whether to display the package version alongside the package name
        /// </summary>
        public bool ShowPackageVersion
        {
            get { return _showPackageVersion; }
            set { _showPackageVersion = value; }
        }

        /// <summary>
        /// The parent folder of the device
        /// </summary>
        public ProductCatalogFolderViewModel Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        #endregion

        #region Public methods and operators

        public override bool IsMatch(string filter, List<string> regions)
        {
            // Region and version checks must both pass; then either the base name match or a BOM
            // part-number match is enough, so filter "123" can match a device through part number
            // 41234 alone.
            return MatchesRegions(regions) && MatchesShowLatestVersionOnly() &&
                   (base.IsMatch(filter, regions) || MatchesSearch(filter));
        }

        #endregion

        #region Helper methods and operators

        /// <summary>
        /// Returns true if the device belongs to at least one of the regions or if there is no region.
        /// </summary>
        private bool MatchesRegions(IReadOnlyCollection<string> regions)
        {
            // A null or empty region list means no region filtering.
            if (regions == null)
            {
                return true;
            }
            if (!regions.Any())
            {
                return true;
            }
            // Passes if any requested region is in the device's own region list, compared by exact
            // string.
            return regions.Any(s => IsInRegion(s));
        }

        /// <summary>
        /// Returns true if the device is the latest version or if the parent show latest version only is false.
        /// </summary>
        private bool MatchesShowLatestVersionOnly()
        {
            // With all versions shown, every version passes; otherwise only the one equal to the
            // latest known version does, and all pass when the service knows no latest.
            if (_parent.ShowLatestVersionOnly == false)
            {
                return true;
            }
            // Looked up by name, so every catalog version sharing the name is compared against the
            // same latest value.
            Version latestDeviceVersionInfo = _deviceInformationService.GetLatestDeviceVersion(_device.Name);
            if (latestDeviceVersionInfo == null)
            {
                return true;
            }
            // System.Version equality counts every component: "2.1" does not equal "2.1.0",
            // because the build number is -1 in one and 0 in the other.
            return new Version(Version) == latestDeviceVersionInfo;
        }

        public Task<IPortalObject> CreateAsync()
        {
            // Each call resolves the device again by id and yields a new portal object; the create
            // command and the drag path both go through here.
            return _portalObjectCreatorService.CreateAsync(_getDevice(_device.Id, true));
        }

        /// <summary>
        /// Creates the drag data context for this device model
        /// </summary>
        public async Task<IDragDataContext> CreateDataContextAsync()
        {
            var portalObject = await CreateAsync();
            // The constructor starts highlighting drop targets for this portal object as soon as
            // the context exists.
            var context = new ProductDragDataContext(_workspaceService, portalObject)
            {
                ImageUrl = DetailedImagePath
            };
            return context;
        }

        private void OnWorkspaceRepositoryCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any collection change re-evaluates this, so removing the last unique same-named
            // instance turns creation back on.
            IsEnabled = !_workspaceRepository.Get(p => UniqueDeviceMatch(p)).Any();
        }

        private string CalculateLatestPackageVersion(IPackageService packageService)
        {
            // Parseable versions sort numerically, so "1.10" beats "1.9"; unparseable ones map to
            // null, which sorts lowest and so comes last in descending order, and ties fall back
            // to descending string order.
            string highestVersion = packageService.PortalPackages
                .Where(p => p.DeviceIds != null && p.DeviceIds.Contains(_device.Id))
                .Select(p => p.Version)
                .OrderByDescending(s => System.Version.TryParse(s, out var v) ? v : null)
                .ThenByDescending(s => s)
                .FirstOrDefault();
            if (highestVersion == null)
            {
                highestVersion = "-";
            }
            return highestVersion;
        }

        private void OnIsSelectedChanged()
        {
            // The device model itself, not a portal object, becomes the document context.
            _documentService.SetDocumentContext(_device);
        }

        private bool MatchesSearch(string value)
        {
            // An empty filter matches; otherwise only devices implementing IEditDevice are
            // searched, by ordinal substring match on each BOM part number.
            if (string.IsNullOrEmpty(value))
            {
                return true;
            }
            var device = _device as IEditDevice;
            return device != null && device.BomInfo.Any(i => i.PartNumber.ToString().Contains(value));
        }

        private async Task OnCreateDeviceAsync()
        {
            try
            {
                // Only workspace root objects are placed, always at point (200, 200); other
                // created objects are not added here.
                IPortalObject instance = await CreateAsync();
                if (instance.IsWorkspaceRootObject)
                {
                    await _workspaceService.CreateDeviceAsync(instance, new Point(200, 200));
                }
            }
            catch (Exception e)
            {
                // Failures in creation or placement are logged and swallowed, so the async command
                // completes without an exception.
                _logger.Error("Error creating device instance in workspace.", e, "ProductCatalog", "OnCreateDeviceAsync");
            }
        }

        private bool CanCreateDevice()
        {
            return IsEnabled;
        }

        private void OnEditDevice()
        {
            // The editor service is resolved on every call; if the resolved device is not the
            // concrete Device type, the as cast assigns null.
            var deviceEditorService = ServiceLocator.Current.GetInstance<IDeviceEditorService>();
            if (deviceEditorService != null)
                deviceEditorService.SelectedDevice = _getDevice(_device.Id, true) as Device;
        }

        private bool CanEditDevice()
        {
            // The command reads this only when it re-queries CanExecute; nothing in this class
            // raises CanExecuteChanged for editing.
            var deviceEditorService = ServiceLocator.Current.GetInstance<IDeviceEditorService>();
            return deviceEditorService != null && deviceEditorService.IsDeviceEditEnabled;
        }

        private bool IsInRegion(string region)
        {
            return _device.Regions.Contains(region);
        }

        private bool UniqueDeviceMatch(IPortalObject p)
        {
            // Matches by name rather than id, so a unique instance of any version disables every
            // same-named catalog node.
            return (p.Device != null) && (p.Device.Name == _device.Name) && p.Device.IsUnique;
        }

        #endregion

        /// <summary>
        /// Supplies the drop help text for a device dragged from the catalog.
        /// </summary>
        private class ProductDragDataContext : DragDataContext
        {
            private readonly IPortalObject _portalObject;

            public ProductDragDataContext(IWorkspaceService workspaceService, IPortalObject portalObject)
            {
                this._portalObject = portalObject;
                // Started on the thread pool and not awaited, so the constructor returns before
                // highlighting finishes.
                Task.Run(() => workspaceService.HighlightValidDropTargets(this._portalObject));
            }

            public override void Update(IDataObject data)
            {
                // The base update runs first, even when the portal object or data is null.
                base.Update(data);
                if (_portalObject == null || data == null)
                {
                    return;
                }
                var viewModel = data.GetData(AdsMapDragData.DataFormat) as Workspace.Private.ViewModels.DeviceViewModel;
                // Root objects always read as an add, a dropped-on workspace device as a
                // replacement, and anything else as an invalid target.
                if (_portalObject.IsWorkspaceRootObject)
                {
                    HelpText = "Drop here to add a new instance of '" + _portalObject.Device.Name + "'";
                }
                else if (viewModel != null)
                {
                    HelpText = "Drop here to replace '" + viewModel.Name + "' with '" + _portalObject.Device.Name + "'";
                }
                else
                {
                    HelpText = "Invalid target";
                }
            }
        }
    }
}
