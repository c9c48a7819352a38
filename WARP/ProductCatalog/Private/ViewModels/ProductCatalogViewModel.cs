/*
 * Presents the device catalog as a filterable tree of folder and device view models built from the
 * device service. Typing in Filter restarts a debounce timer, and its ticks refresh the top-level
 * view and one child view per folder once typing pauses; the region, latest-version and
 * package-version toggles refresh the views at once. When the device service reports changes, the
 * region list and then the whole hierarchy are rebuilt through the application dispatcher.
 * Commands create folders and devices relative to the current selection, delete the selected
 * device after confirmation and save region choices to user settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.AutomationPortal.Devices;
using TelriRa.AutomationPortal.DeviceEditor;
using TelriRa.AutomationPortal.ProductCatalog.Private.ViewModels.Builders;
using TelriRa.Common.Timers;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using Microsoft.Practices.Prism.Commands;
using log4net;

namespace TelriRa.AutomationPortal.ProductCatalog.Private.ViewModels {
  [ExportViewModel("ProductCatalogViewModel")]
  internal partial class ProductCatalogViewModel : TelriRa.Common.Mvvm.ViewModelBase {
    /// <summary>
    /// Quiet period in milliseconds that must pass after the last Filter change before the views
    /// are refreshed; the tick handler checks against it.
    /// </summary>
    internal const double DispatcherInterval = 200;
    /// <summary>
    /// Tick interval of the debounce timer, so the 200 ms quiet period is checked about every 50
    /// ms.
    /// </summary>
    const double DispatcherDeferMilliseconds = 50;
    /// <summary>
    /// User settings key for the region filters, stored as a '|'-separated string.
    /// </summary>
    const string RegionsFilterName = "ProductCatalog_RegionsFilter";

    private readonly IDeviceService deviceService;
    private readonly IProductCatalogDeviceViewModelProvider deviceViewModelProvider;
    private readonly IUIVisualizerService visualizerService;
    private readonly IDeviceInformationProvider deviceInformationProvider;
    private readonly IDeviceEditorService deviceEditorService;
    private readonly IMessageBoxService messageBoxService;
    private readonly IUserSettings userSettings;
    private readonly IDispatcherTimerWrapper timer;
    private readonly ILoggerFacade loggerService;

    private readonly ObservableCollection<ProductCatalogItemViewModel> items;
    private readonly CollectionViewSource view;
    /// <summary>
    /// One default collection view per folder at any depth, refilled by RefreshRegions so that
    /// filter refreshes reach nested levels.
    /// </summary>
    private readonly List<ICollectionView> childViews;

    [ImportingConstructor]
    public ProductCatalogViewModel(IDeviceService deviceService, IProductCatalogDeviceViewModelProvider deviceViewModelProvider, IUIVisualizerService visualizerService, IDeviceInformationProvider deviceInformationProvider, IDeviceEditorService deviceEditorService, IMessageBoxService messageBoxService, IUserSettings userSettings, IDispatcherTimerWrapper timer, ILoggerFacade loggerService) {
      this.deviceService = deviceService;
      this.deviceService.DevicesUpdated += this.OnDevicesUpdated;
      this.deviceViewModelProvider = deviceViewModelProvider;
      this.visualizerService = visualizerService;
      this.deviceInformationProvider = deviceInformationProvider;
      this.deviceEditorService = deviceEditorService;
      this.messageBoxService = messageBoxService;
      this.userSettings = userSettings;

      this.items = new ObservableCollection<ProductCatalogItemViewModel>();
      // Clear in RefreshRegions raises a Reset, so each hierarchy rebuild is logged.
      this.items.CollectionChanged += (_, e) => {
        if (e.Action == NotifyCollectionChangedAction.Reset) {
          LogManager.GetLogger(typeof(ProductCatalogViewModel)).Info("Rebuilding collection view");
        }
      };

      this.view = new CollectionViewSource {
        Source = this.items
      };
      this.view.Filter += this.OnFilter;

      this.childViews = new List<ICollectionView>();

      // Builds RegionsFilter before RefreshRegions refreshes the view, because OnFilter calls
      // RegionsFilter.Where and needs a list there.
      this.OnDispatcherElapsed();
      this.RefreshRegions();

      this.CreateFolderCommand = new DelegateCommand(this.CreateFolder);
      this.CreateDeviceCommand = new AsyncDelegateCommand(this.CreateDevice);
      this.DeleteDeviceCommand = new DelegateCommand(this.DeleteDevice, this.IsDeviceSelected);
      this.UpdateFilterRegionsCommand = new DelegateCommand(this.SaveSettings);
      this.ReloadDevicesCommand = new DelegateCommand(this.ReloadDevices);
      this.ToggleShowPackageVersionCommand = new DelegateCommand(this.TogglePackageVersionVisibility);
      this.ToggleShowLatestVersionCommand = new DelegateCommand(this.ToggleShowLatestVersion);

      // Set after RefreshRegions so the values reach the folders and devices just built.
      this.ShowLatestVersionOnly = true;
      this.ShowPackageVersion = false;

      this.timer = timer;
      this.timer.Interval = TimeSpan.FromMilliseconds(DispatcherDeferMilliseconds);
      // Each tick checks whether typing has paused; see the event overload of OnDispatcherElapsed.
      this.timer.Tick += this.OnDispatcherElapsed;

      this.loggerService = loggerService;
    }

    /// <summary>
    /// Rebuilds the region list from the distinct regions of all devices, all disabled at first,
    /// then re-enables those saved as enabled in settings.
    /// </summary>
    private void OnDispatcherElapsed() {
      var regions = this.deviceService
        .GetAll()
        .SelectMany(d => d.Regions)
        .Distinct()
        .Select(r => new RegionFilter {
          Region = r,
          Enabled = false
        });

      this.RegionsFilter = regions.ToList();
      // Runs after the assignment, so enabling regions in place here does not trigger a refresh
      // through the RegionsFilter setter.
      this.LoadStateFromSettings();
    }

    public ICollectionView Items => this.view.View;
    public IEnumerable<ICollectionView> ChildViews => this.childViews;
    public ICommand CreateFolderCommand { get; }
    public ICommand CreateDeviceCommand { get; }
    public DelegateCommand DeleteDeviceCommand { get; }
    public ICommand UpdateFilterRegionsCommand { get; }
    public ICommand ReloadDevicesCommand { get; }
    public ICommand ToggleShowPackageVersionCommand { get; }
    public ICommand ToggleShowLatestVersionCommand { get; }
    public bool IsDeviceEditEnabled => this.deviceEditorService.IsDeviceEditEnabled;

    public string Filter {
      get => GetValue<string>();
      set {
        // Only a real change restarts the debounce timer; the views refresh later, in the tick
        // handler.
        if (SetValue(value)) {
          this.timer.StartOrContinue();
        }
      }
    }

    public List<RegionFilter> RegionsFilter {
      get => GetValue<List<RegionFilter>>();
      set {
        if (SetValue(value)) {
          this.FilterAndUpdateView();
        }
      }
    }

    public bool ShowLatestVersionOnly {
      get => GetValue<bool>();
      set {
        // Pushed to top-level folders on every assignment, before the change check, so folders
        // follow the value even when the stored value is unchanged.
        foreach (var folder in this.items.OfType<ProductCatalogFolderViewModel>()) {
          folder.ShowLatestVersionOnly = value;
        }

        if (SetValue(value)) {
          this.FilterAndUpdateView();
        }
      }
    }
    public bool ShowPackageVersion {
      get => GetValue<bool>();
      set {
        // Reaches only devices inside folders, as GetDevicesRecursively yields no others.
        foreach (var device in GetDevicesRecursively(this.items)) {
          device.ShowPackageVersion = value;
        }

        if (SetValue(value)) {
          this.FilterAndUpdateView();
        }
      }
    }

    /// <summary>
    /// Shared match logic for both filter paths: b is cast to ProductCatalogItemViewModel, f is the
    /// text filter and r the enabled region names. A matching folder is expanded as a side effect
    /// when text is entered, so its hits become visible; an empty filter expands nothing.
    /// </summary>
    private static Func<object, string, List<string>, bool> IsMatch =>
      (b, f, r) => {
        var i = (ProductCatalogItemViewModel)b;
        var match = i.IsMatch(f, r);
        if (!string.IsNullOrEmpty(f) && match && i is ProductCatalogFolderViewModel fvm) {
          fvm.IsExpanded = true;
        }
        return match;
      };

    /// <summary>
    /// Collapses every folder at every depth; the tick handler calls it when the text filter is
    /// empty, so the tree that matching had opened closes again.
    /// </summary>
    private void OnDevicesUpdated() {
      foreach (var folder in this.items.OfType<ProductCatalogFolderViewModel>()) {
        RemoveProductCatalogFolderViewModels(folder);
      }
    }

    /// <summary>
    /// Depth-first: children are collapsed before their parent.
    /// </summary>
    private static void RemoveProductCatalogFolderViewModels(ProductCatalogFolderViewModel folder) {
      foreach (var child in folder.Children.OfType<ProductCatalogFolderViewModel>()) {
        RemoveProductCatalogFolderViewModels(child);
      }
      folder.IsExpanded = false;
    }

    /// <summary>
    /// Persists view state to user settings.
    /// </summary>
    private void SaveSettings() {
      // Joins each filter's string form with '|', the separator LoadStateFromSettings splits on;
      // the refresh then applies the new region choice.
      this.userSettings.SetProperty(
        RegionsFilterName,
        string.Join("|", this.RegionsFilter));
      this.FilterAndUpdateView();
    }

    private void OnDispatcherElapsed(object sender, EventArgs e) {
      // Example: Filter changes at 0 ms and again at 120 ms; ticks at 170 and 270 ms see 50 and
      // 150 ms elapsed and do nothing, and the tick at about 320 ms sees 200 ms, refreshes and
      // stops the timer.
      var deferred = this.timer.TimeElapsedSinceLastStartOrContinue;
      if (deferred.TotalMilliseconds >= DispatcherInterval) {
        this.FilterAndUpdateView();

        if (string.IsNullOrEmpty(this.Filter)) {
          this.OnDevicesUpdated();
        }

        this.timer.Stop();
      }
    }

    // Refreshes all collection views.
    private void FilterAndUpdateView() {
      // Top level first, then each folder's children, so the filter is applied again at every
      // depth.
      this.Items.Refresh();
      if (this.childViews == null) {
        return;
      }

      foreach (var view in this.childViews) {
        view.Refresh();
      }
    }

    private void CreateFolder() {
      // The target folder is resolved from the current selection before the dialog opens.
      var folder = FindFolder(this.items);

      var createFolderViewModel = new CreateFolderViewModel();
      var r = this.visualizerService.ShowDialog("Skapa katalog", createFolderViewModel);
      // A null or false dialog result (cancel or close) adds nothing.
      if (!r.HasValue || !r.GetValueOrDefault()) {
        return;
      }

      // With no folder selected, the new folder goes to the root and its path is just its name;
      // otherwise the path extends the parent's, e.g. parent path 'A' and name 'B' give 'A/B'.
      if (folder == null) {
        var newFolder = new ProductCatalogFolderViewModel(createFolderViewModel.FolderName, createFolderViewModel.FolderName);
        this.items.Add(newFolder);
        return;
      }

      var subFolder = new ProductCatalogFolderViewModel(createFolderViewModel.FolderName, folder.Path + "/" + createFolderViewModel.FolderName);
      folder.AddChild(subFolder);
    }

    private async Task CreateDevice() {
      // Any exception, including one from the save, is logged instead of leaving the async
      // command.
      try {
        var folder = FindFolder(this.items);

        var createDeviceViewModel = new CreateDeviceViewModel(this.deviceInformationProvider);
        var r = this.visualizerService.ShowDialog("Skapa enhet", createDeviceViewModel);

        if (!r.HasValue || !r.GetValueOrDefault()) {
          return;
        }

        // Direct cast: a selected device that is not a Device throws and is logged in the catch
        // below.
        var device = (Device)createDeviceViewModel.SelectedDevice;
        if (device == null) {
          return;
        }
        device.Name = createDeviceViewModel.DeviceName;
        device.Version = "1.0";
        // '.' is stored as the path when no folder was selected.
        device.ProductCatalogPath = folder == null ? "." : folder.Path;

        await this.deviceService.SaveDeviceAsync(device);
        // Selecting the saved device hands it to the device editor.
        this.deviceEditorService.SelectedDevice = device;
      } catch (Exception e) {
        this.loggerService.Error("Kan inte spara enheten", e, "ProductCatalogViewModel", "CreateDevice");
      }
    }

    private void DeleteDevice() {
      // Takes the first selected device in depth-first order; only devices inside folders are
      // considered.
      var vms = GetDevicesRecursively(this.items);
      var vm = vms.FirstOrDefault(d => d.IsSelected);
      if (vm == null) {
        return;
      }

      var name = $"{vm.Name}, {vm.Version}";
      var r = this.messageBoxService.ShowYesNo($"Är du säker på att du vill ta bort {name}?", CustomDialogIcons.Question);
      if (r != CustomDialogResults.Yes) {
        return;
      }

      this.deviceService.Remove(vm.Id);
    }

    /// <summary>
    /// CanExecute for DeleteDeviceCommand, checked again whenever a hooked device view model raises
    /// PropertyChanged.
    /// </summary>
    private bool IsDeviceSelected() {
      var vms = GetDevicesRecursively(this.items);
      var vm = vms.FirstOrDefault(d => d.IsSelected);
      return vm != null;
    }

    private void ReloadDevices() {
      this.deviceService.ReloadDevices();
    }

    /// <summary>
    /// Rebuilds the whole tree from all devices, replaces the root items, creates one child view
    /// per folder, applies the two display toggles again and hooks each device's PropertyChanged
    /// for delete-command updates.
    /// </summary>
    private void RefreshRegions() {
      var builder = new HierarchyBuilder();
      var items = builder.Build(this.deviceService.GetAll(), this.deviceViewModelProvider.Provide);

      this.items.Clear();
      foreach (var item in items) {
        this.items.Add(item);
      }

      this.childViews.Clear();
      foreach (var folder in this.items.OfType<ProductCatalogFolderViewModel>()) {
        this.AddFolderView(folder);
        folder.ShowLatestVersionOnly = this.ShowLatestVersionOnly;
      }

      foreach (var device in GetDevicesRecursively(this.items)) {
        device.PropertyChanged += this.OnDeviceViewModelPropertyChanged;
        device.ShowPackageVersion = this.ShowPackageVersion;
      }

      this.view.View.Refresh();
    }

    /// <summary>
    /// Filter handler for the top-level CollectionViewSource; the predicate overload at the end
    /// serves the folder child views with the same logic.
    /// </summary>
    private void OnFilter(object sender, FilterEventArgs e) {
      // Only enabled regions are passed; e.g. with region A enabled and B disabled, the list is
      // [A].
      e.Accepted = IsMatch(e.Item, this.Filter, this.RegionsFilter.Where(r => r.Enabled).Select(r => r.Region).ToList());
    }

    private void OnDevicesUpdated(object sender, EventArgs e) {
      // Region list first, so the filter sees the new regions when RefreshRegions refreshes the
      // view.
      Application.Current.Dispatcher.InvokeIfRequired(this.OnDispatcherElapsed);
      Application.Current.Dispatcher.InvokeIfRequired(this.RefreshRegions);
    }

    /// <summary>
    /// Recurses so that nested folders get their own filtered views too.
    /// </summary>
    private void AddFolderView(ProductCatalogFolderViewModel folder) {
      var childView = CollectionViewSource.GetDefaultView(folder.Children);
      this.childViews.Add(childView);
      childView.Filter = this.OnFilter;

      foreach (var child in folder.Children.OfType<ProductCatalogFolderViewModel>()) {
        AddFolderView(child);
      }
    }

    // Finds the selected folder, or the folder holding the selected device.
    private static ProductCatalogFolderViewModel FindFolder(IEnumerable<ProductCatalogItemViewModel> items) {
      // Depth-first: a folder is chosen if it is selected or directly holds a selected device;
      // otherwise its subfolders are searched. Returns null when nothing qualifies.
      foreach (var item in items.OfType<ProductCatalogFolderViewModel>()) {
        if (item.IsSelected) {
          return item;
        }

        var devicesInFolder = item.Children.OfType<ProductCatalogDeviceViewModel>().Any(d => d.IsSelected);
        if (devicesInFolder) {
          return item;
        }

        var folder = FindFolder(item.Children);
        if (folder != null) {
          return folder;
        }
      }

      return null;
    }

    /// <summary>
    /// Lazily yields each folder's direct devices, then those of its subfolders; devices lying
    /// directly in items are never yielded.
    /// </summary>
    private static IEnumerable<ProductCatalogDeviceViewModel> GetDevicesRecursively(IEnumerable<ProductCatalogItemViewModel> items) {
      foreach (var folder in items.OfType<ProductCatalogFolderViewModel>()) {
        foreach (var device in folder.Children.OfType<ProductCatalogDeviceViewModel>()) {
          yield return device;
        }

        foreach (var device in GetDevicesRecursively(folder.Children)) {
          yield return device;
        }
      }
    }

    private void ToggleShowLatestVersion() {
      this.ShowLatestVersionOnly = !this.ShowLatestVersionOnly;
    }

    private void TogglePackageVersionVisibility() {
      this.ShowPackageVersion = !this.ShowPackageVersion;
    }

    private void OnDeviceViewModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
      // Any property change on a device may alter selection, so the delete command checks
      // IsDeviceSelected again.
      this.DeleteDeviceCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Predicate assigned to each folder child view in AddFolderView.
    /// </summary>
    private bool OnFilter(object obj) {
      return IsMatch(obj, this.Filter, this.RegionsFilter.Where(r => r.Enabled).Select(r => r.Region).ToList());
    }
  }
}
