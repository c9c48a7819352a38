/*
 * Keeps the portal's list of local packages and their view models in step with the package store
 * and with the package info files in the resource folder. The constructor loads the built-in
 * Code3D entry, the packages defined by external tool settings, and the info files under the
 * Packages folder. It then merges the store's package list asynchronously and builds one view per
 * parent id. Installing extracts a downloaded archive to a sibling folder, installs each part,
 * writes the info file into the Packages folder and deletes the extracted folder; uninstalling
 * deletes the info files, uninstalls the parts and drops the view once no version stays installed.
 * Install and uninstall share one lock, and the bound view collection uses a second lock
 * registered with WPF.
 */
namespace TelriRa.AutomationPortal.Packages
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel.Composition;
  using System.Diagnostics;
  using System.Globalization;
  using System.IO;
  using System.IO.Compression;
  using System.Linq;
  using System.Reflection;
  using System.Runtime.ExceptionServices;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Data;
  using Api.Commands;
  using Api.Devices;
  using Api.Logging;
  using Api.Project;
  using Api.Serialization;
  using Api.UserSettings;
  using TelriRa.CommonSystemServices;
  using TelriRa.Localization;
  using Commands;
  using Common;
  using Texts;
  using CommonSystemServices.Registry;
  using Microsoft.Practices.Prism.Commands;
  using Models;
  using PackageBuilder.Common;
  using PackageBuilder.Package;
  using Api.BusyLockService;
  using Ribbon;
  using ViewModels;
  using Cinch;

  /// <summary>
  /// Handles a package manager.
  /// </summary>
  [Export(typeof(IPackageService))]
  internal class PackageService : IPackageService
  {
    #region Fields

    /// <summary>
    /// The identifier of the Code3D package.
    /// </summary>
    public static readonly string Code3DPackageId = "Code3D";

    /// <summary>
    /// The marker that starts the warning part of a store package description.
    /// </summary>
    public static readonly string WarningMarker = "Warning";

    /// <summary>
    /// The name of the folder holding the installed packages.
    /// </summary>
    public static readonly string PackagesFolderName = "Packages";

    /// <summary>
    /// The name of the folder holding the downloaded packages.
    /// </summary>
    public static readonly string DownloadFolderName = "Downloads";

    private readonly IDeviceResourceService deviceResourceService;
    private readonly IDeviceService deviceService;
    private readonly IBackstageService backstageService;
    private readonly IExtraTypesImportingSerializationService serializationService;
    private readonly IBusyLockService busyLockService;
    private readonly IStorePackagesService storePackagesService;
    private readonly IEnumerable<IExternalToolSettingsProvider> externalToolsSettings;
    /// <summary>
    /// Store entries for every known package version; the same list instance is handed to each view
    /// model, so additions made here are seen by the views.
    /// </summary>
    private readonly List<StorePackage> storePackages;

    /// <summary>
    /// The package view models. Access from other threads is synchronized through the packages lock.
    /// </summary>
    private readonly ObservableCollection<IPackageViewModel> packages;

    /// <summary>
    /// Local packages: the Code3D entry, external tool packages and packages read from info files
    /// or installed in this session; the view models are built from this list.
    /// </summary>
    private readonly List<PortalPackageModel> portalPackages;
    private readonly IInstalledSoftwareService installedSoftwareService;
    private readonly ILoggerFacade logger;
    private readonly IMessageBoxService messageBoxService;
    private readonly IProjectOperationsService projectOperationsService;
    /// <summary>
    /// Cutoff date; IsNotTooOld drops store packages created before it, so older store entries are
    /// not counted in NonInstalledPackagesCount.
    /// </summary>
    private readonly DateTime crateOfLatestReleasedVersion;
    /// <summary>
    /// Registered with WPF for the packages collection, so code that changes that collection off
    /// the UI thread takes this lock.
    /// </summary>
    private readonly object packagesLock = new object();
    /// <summary>
    /// Held by OpenPackage and by the uninstall task, so an install and an uninstall never touch
    /// the Packages folder or device reload at the same time.
    /// </summary>
    private readonly object installationLock = new object();
    private EventHandler<EventArgs> installedPackagesChanged;
    private EventHandler<PackagesWithUpdatesEventArgs> packagesWithUpdatesChanged;
    
    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="PackageService"/> class.
    /// </summary>
    /// <param name="deviceResourceService">The device resource service.</param>
    /// <param name="globalCommands">The global commands.</param>
    /// <param name="deviceService">The device service.</param>
    /// <param name="backstageService">The backstage service.</param>
    /// <param name="serializationService">The serialization service.</param>
    /// <param name="storePackagesService">The store package logic.</param>
    /// <param name="externalToolsSettings">The external tools settings.</param>
    /// <param name="installedSoftwareService">The installed software service.</param>
    /// <param name="userSettings">The user settings.</param>
    /// <param name="busyLockService">The busy lock service.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="messageBoxService">The message box service.</param>
    /// <param name="projectOperationsService">The project operations service.</param>
    [ImportingConstructor]
    public PackageService(
      IDeviceResourceService deviceResourceService,
      IGlobalCommands globalCommands,
      IDeviceService deviceService,
      IBackstageService backstageService,
      IExtraTypesImportingSerializationService serializationService,
      IStorePackagesService storePackagesService,
      [ImportMany]IEnumerable<IExternalToolSettingsProvider> externalToolsSettings,
      IInstalledSoftwareService installedSoftwareService,
      IUserSettings userSettings,
      IBusyLockService busyLockService,
      ILoggerFacade logger,
      IMessageBoxService messageBoxService,
      IProjectOperationsService projectOperationsService)
    {
      // Created before the synchronization call and the first load below, which both use it.
      this.packages = new ObservableCollection<IPackageViewModel>();
      this.deviceResourceService = deviceResourceService;
      this.deviceService = deviceService;
      this.backstageService = backstageService;
      this.serializationService = serializationService;
      this.installedSoftwareService = installedSoftwareService;
      this.busyLockService = busyLockService;
      this.logger = logger;
      this.messageBoxService = messageBoxService;
      this.portalPackages = new List<PortalPackageModel>();
      this.projectOperationsService = projectOperationsService;
      this.storePackagesService = storePackagesService;
      // Read from user settings; a fixed default date, formatted with the invariant culture, is
      // used when the setting is absent.
      this.crateOfLatestReleasedVersion = DateTime.Parse(userSettings.GetPropertyOrDefault(
        UserSettingNames.ReleaseDayOfLatestVersionSupportingPackageExtensions, new DateTime(2016, 04, 04).ToString(CultureInfo.InvariantCulture)));
      this.externalToolsSettings = externalToolsSettings;
      // Hooks the shared OpenPackageBrowser command to this service so the rest of the application
      // can show the package browser.
      globalCommands.OpenPackageBrowser.RegisterCommand(new DelegateCommand(OpenPackageBrowser));

      // Lets WPF bindings read the collection while other threads change it, provided those
      // writers hold packagesLock.
      BindingOperations.EnableCollectionSynchronization(this.packages, this.packagesLock);

      // The local list must exist before the store list is created, because CreateStorePackages is
      // given these packages.
      this.portalPackages = this.LoadPackages().ToList();
      this.storePackages = this.storePackagesService.CreateStorePackages(this.portalPackages);
      // Not awaited; the constructor returns right away, and no views are added until the store's
      // list has arrived and UpdateFromStore runs on.
      this.UpdateFromStore();
    }

    /// <summary>
    /// Merges the store's package list into storePackages and then builds one view per local
    /// package. The description is cleaned once per store package and copied to every known version
    /// with the same parent id. A package matching an existing entry on both parent id and version
    /// only updates that entry's links, parent id and creation date; otherwise it is added as a new
    /// entry.
    /// </summary>
    private async void UpdateFromStore()
    {
      IEnumerable<StorePackage> storePackagesResult = await this.storePackagesService.StorePackages;

      // ToList takes a snapshot of the store result before the loop adds to storePackages.
      foreach (StorePackage package in storePackagesResult.ToList())
      {
        package.Description = GetVersion(package);

        foreach (StorePackage storePackage in this.storePackages.Where(existing => existing.ParentId == package.ParentId))
          storePackage.Description = package.Description;

        StorePackage changedPackage = this.storePackages.FirstOrDefault(storePackage => storePackage.ParentId == package.ParentId && storePackage.Version == package.Version);

        if (changedPackage == null)
        {
          this.storePackages.Add(package);
        }
        else
        {
          changedPackage.ContentDownloadUri = package.ContentDownloadUri;
          changedPackage.ItemUrl = package.ItemUrl;
          changedPackage.ParentId = package.ParentId;
          changedPackage.Created = package.Created;
        }
      }

      // Views are built only after the merge, so each view model sees the full list of store
      // versions.
      foreach (PortalPackageModel portalPackage in this.portalPackages)
        this.AddPackageView(portalPackage);

      // The update count depends on the views just added, so listeners are told once they exist.
      this.RaisePackagesWithUpdatesChanged();
    }

    /// <summary>
    /// Turns a store description into display text. "&lt;br /&gt;" tags become newlines and the
    /// text is cut at the first "Warning" marker, which is dropped together with what follows. A
    /// marker at index 0 does not cut, so the whole text is kept. Example: "Adds robots.&lt;br
    /// /&gt;Warning: restart" first becomes "Adds robots." plus a newline, then is cut to "Adds
    /// robots." plus the newline, and the end is trimmed.
    /// </summary>
    private static string GetVersion(StorePackage package)
    {
      string description = package.Description.Replace("<br />", Environment.NewLine);
      int indexOfWarning = description.IndexOf(WarningMarker, StringComparison.Ordinal);
      if (indexOfWarning > 0)
        description = description.Substring(0, indexOfWarning);

      return description.TrimEnd(Environment.NewLine).TrimEnd(" ");
    }

    #endregion

    #region Events

    /// <summary>
    /// Occurs when [installed packages changed].
    /// </summary>
    public event EventHandler<EventArgs> InstalledPackagesChanged
    {
      add
      {
        this.installedPackagesChanged += value;
      }

      remove
      {
        this.installedPackagesChanged -= value;
      }
    }

    /// <summary>
    /// Occurs when [packages with updates changed].
    /// </summary>
    public event EventHandler<PackagesWithUpdatesEventArgs> PackagesWithUpdatesChanged
    {
      add
      {
        this.packagesWithUpdatesChanged += value;
      }

      remove
      {
        this.packagesWithUpdatesChanged -= value;
      }
    }

    /// <summary>
    /// Called when [packages with updates changed].
    /// </summary>
    protected void RaisePackagesWithUpdatesChanged()
    {
      if (this.packagesWithUpdatesChanged == null)
        return;

      // The count is computed at the moment of raising, so each listener gets the value current at
      // that time.
      this.packagesWithUpdatesChanged(this, new PackagesWithUpdatesEventArgs {PackagesWithUpdatesCount = this.PackagesWithUpdatesCount });
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the packages with updates.
    /// </summary>
    /// <value>The packages with updates.</value>
    public int PackagesWithUpdatesCount
    {
      get
      {
        // For each PackageViewModel, takes the store version with the highest parsed version and
        // counts the view when that version can be installed. This needs at least one store entry
        // per view; AddPortalPackageInView adds one when the store has none for the parent.
        return this.packages.OfType<PackageViewModel>().Count((pvm) => pvm.StorePackages.OrderByDescending((spvm) => PackageViewModel.ParseVersion(spvm.Version)).First().CanInstallPackage);
      }
    }

    /// <summary>
    /// This method raises the <see cref="InstalledPackagesChanged" />.
    /// </summary>
    private void RaiseInstalledPackagesChanged()
    {
      if (this.installedPackagesChanged == null)
        return;

      this.installedPackagesChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Gets the non installed packages count.
    /// </summary>
    /// <value>The non installed packages count.</value>
    public int NonInstalledPackagesCount
    {
      // Counts each store entry created on or after the cutoff whose parent id has no view yet;
      // two versions of the same missing package count twice.
      get { return this.storePackages.Where(IsNotTooOld).Count(StoreFilter); }
    }

    /// <summary>
    /// Installs the package.
    /// </summary>
    /// <param name="packageDownload">The package download.</param>
    /// <returns></returns>
    public async Task InstallPackageAsync(IPackageDownload packageDownload)
    {
      // Download & install local package.
      await this.InstallDownloadAsync(packageDownload);
      // Devices are reloaded so device types brought in by the new package are known before
      // listeners react to the change event.
      this.deviceService.ReloadDevices();
      this.RaiseInstalledPackagesChanged();
    }

    private async Task InstallDownloadAsync(IPackageDownload packageDownload)
    {
      // A download that reports failure is turned into an exception before any file is touched.
      if (await packageDownload.Task == false)
        throw new Exception(ApplicationTexts.PackageFailedToInstallExceptionMessage);

      var path = packageDownload.LocalFilePath;

      // Files not ending in ".exe" or ".package" are opened with the shell. If the file does not
      // exist but its folder does, the folder is opened instead. Files with either ending go
      // through extraction and install.
      if (path.EndsWith(".exe") == false && path.EndsWith(".package") == false)
      {
        if (File.Exists(path))
        {
          try
          {
            Process.Start(path);
          }
          catch(Exception)
          {
          }
        }
        else if (Directory.Exists(Path.GetDirectoryName(path)))
        {
          var directoryName = Path.GetDirectoryName(path);
          if (directoryName == null)
            throw new InvalidOperationException();

          Process.Start(directoryName);
        }
      }
      else
      {
        // The string overload returns null when the package could not be installed; only a
        // returned package is recorded and shown.
        var package = await this.InstallPackageAsync(path);

        if (package != null)
        {
          this.portalPackages.Add(package);
          this.AddPackageView(package);
          this.RaisePackagesWithUpdatesChanged();
        }
      }
    }

    /// <summary>
    /// Single entry point used by both the store merge and a fresh install to show a local package.
    /// </summary>
    private void AddPackageView(PortalPackageModel package)
    {
      this.AddPortalPackageInView(package);
    }
    
    private void AddPortalPackageInView(PortalPackageModel package)
    {
      // There is one view per parent id. When another version of the same family already has a
      // view, that view is refreshed rather than a second one being added.
      var parentView = String.IsNullOrEmpty(package.PimParentId) ? null : this.FindViewFor(package.PimParentId);

      if (parentView != null)
      {
        parentView.UpdateView();
        return;
      }

      // When the store knows nothing of this family, an entry is built from the local package's
      // ids, name and version, so the view always has at least one store version.
      var storePackage = this.storePackages.FirstOrDefault(spm => spm.ParentId == package.PimParentId);

      if (storePackage == null)
      {
        storePackage = new StorePackage
        {
          Id = package.PimId,
          ParentId = package.PimParentId,
          Name = package.Name,
          Version = package.Version,
        };

        this.storePackages.Add(storePackage);
      }

      // Software packages get the view model that also takes the installed software service; all
      // others get the plain package view model.
      IPackageViewModel view = package.IsSoftware ?
        new SoftwarePackageViewModel(this.installedSoftwareService, package, this.storePackages, this, this.busyLockService, this.projectOperationsService, this.messageBoxService) :
        (IPackageViewModel) new PackageViewModel(this, package, this.storePackages, this.busyLockService, this.projectOperationsService, this.messageBoxService);

      this.Packages.Add(view);
    }
    
    /// <summary>
    /// Builds the local package list in a fixed order: Code3D first, then the external tool
    /// packages, then each info file found in the Packages folder. An info file whose Id equals the
    /// Code3D id is skipped, because that entry is always added from Code3DPackage. A package
    /// naming a device type the device service does not know is logged and left out.
    /// </summary>
    private IEnumerable<PortalPackageModel> LoadPackages()
    {
      var packagesList = new List<PortalPackageModel>();
      var externalToolPackages = this.GetExternalToolPackages().ToArray();
      packagesList.Add(this.Code3DPackage);
      packagesList.AddRange(externalToolPackages);

      if (Directory.Exists(this.InstalledPackageDirectory))
      {
        // Only files with the package info extension directly in the folder are read; subfolders
        // are not searched.
        var infoFiles = Directory.GetFiles(this.InstalledPackageDirectory, "*" + PackageBuilderTexts.PackageInfoFileExtension);

        var errors = new List<string>();

        foreach (string file in infoFiles)
        {
          var package = this.serializationService.Deserialize<PortalPackageModel>(file);

          // Remember where the package info file is stored.
          package.FilePath = file;

          if (package.Id != PackageService.Code3DPackageId)
          {
            // Skip the package to be added if it has invalid/unknown device type full names.
            var invalidDeviceIds = package.DeviceIds.Where(this.IsUnknownDevice).ToArray();

            if (invalidDeviceIds.Any())
            {
              // Collected so that all rejected packages are reported together in one warning after
              // the loop.
              errors.Add("- " + package.Name + ", " + package.Version);
              this.logger.Error(String.Format("Package '{0}' was not loaded for one or more of following reasons: The package version is not compatible with the warp version. Unknown device type full name(s): {1}.", package, String.Join(", ", invalidDeviceIds)), "PackageService", "GetEnumerator");
            }
            else
            {
              // If a image is specified we try to set the full path
              if (String.IsNullOrEmpty(package.Image) == false)
              {
                package.Image = Path.Combine(this.deviceResourceService.ResourcePath, "Images", package.Image);
              }

              // Add the package to list of local packages.
              packagesList.Add(package);
            }
          }
        }
        
        // At most one message box per load, and none when every package loaded.
        if (errors.Any())
        {
          this.messageBoxService.ShowWarning(string.Format(PortalTexts.PackageService_FailedToLoadPackages, Environment.NewLine, string.Join(Environment.NewLine, errors), Environment.NewLine),
                                             PortalTexts.PackageService_FailedToLoadPackagesHeader);
        }
      }

      return packagesList;
    }
    
    /// <summary>
    /// Uninstalls a package.
    /// This should handle all the logic required.
    /// Some logic might need to be put int the packageParts themselves.
    /// </summary>
    /// <param name="pimId">The ID of the package to be uninstalled.</param>
    /// <returns>Returns a <see cref="Task"/>.</returns>
    public Task UninstallPackageAsync(string pimId)
    {
      // Runs on a worker thread. First throws when no local package has this PimId, and the
      // returned task then faults with that exception.
      return Task.Run(
        () =>
        {
          var packageToBeRemoved = this.portalPackages.First(p => p.PimId == pimId);

          lock (this.installationLock)
          {
            // Two files are removed: the info file named after the package name in the Packages
            // folder, and the file recorded in FilePath when the package was loaded or installed.
            // Each is deleted only if it exists.
            var infoFilePath = Path.Combine(this.InstalledPackageDirectory, packageToBeRemoved.Name + PackageBuilderTexts.PackageInfoFileExtension);
            //- Delete the installed package meta file
            if (File.Exists(infoFilePath))
            {
              File.Delete(infoFilePath);
            }

            if (File.Exists(packageToBeRemoved.FilePath))
            {
              File.Delete(packageToBeRemoved.FilePath);
            }

            foreach (var packagePart in packageToBeRemoved.Parts)
              packagePart.UnInstall();

            // Devices are reloaded after the parts are uninstalled so the device types they
            // supplied are dropped.
            this.deviceService.ReloadDevices();
            this.portalPackages.Remove(packageToBeRemoved);

            // The family view is refreshed. It is removed only when none of its store versions is
            // still installed, because other versions of the family may remain.
            var parent = this.FindViewFor(packageToBeRemoved.PimParentId);

            if (parent != null)
            {
              parent.UpdateView();
              var all = parent.StorePackages.All(spvm => spvm.IsInstalled == false);

              if (all)
              {
                // Taken because this runs off the UI thread and the collection is synchronized
                // with WPF through this lock.
                lock (this.packagesLock)
                  this.Packages.Remove(parent);
              }
            }

            this.RaisePackagesWithUpdatesChanged();
          }
        });
    }

    /// <summary>
    /// Finds the package view for the specified parent ID.
    /// </summary>
    /// <returns>Returns the view as a <see cref="IPackageViewModel"/>, or null if none exists.</returns>
    private IPackageViewModel FindViewFor(string pimParentId)
    {
      // Returns the first view whose parent id matches, or null when none does.
      return this.Packages.FirstOrDefault(p => p.PimParentId == pimParentId);
    }

    private bool StoreFilter(StorePackage package)
    {
      // True when no view exists for the store package's parent id, meaning that family is not
      // shown as a local package.
      return this.Packages.FirstOrDefault(pvm => pvm.PimParentId == package.ParentId) == null;
    }

    private bool IsNotTooOld(StorePackage package)
    {
      // A store package created exactly on the cutoff date still passes.
      return package.Created >= this.crateOfLatestReleasedVersion;
    }

    private bool IsUnknownDevice(string deviceTypeFullName)
    {
      // Asks the device service whether the type name is known.
      return this.deviceService.Exists(deviceTypeFullName) == false;
    }

    /// <summary>
    /// Gets the packages.
    /// </summary>
    /// <value>The packages</value>
    public ObservableCollection<IPackageViewModel> Packages
    {
      // Returns the live collection that WPF binds to, not a copy.
      get { return this.packages; }
    }

    /// <summary>
    /// Gets the list of local packages.
    /// </summary>
    public List<PortalPackageModel> PortalPackages
    {
      // Returns the live list used by this service, not a copy.
      get { return this.portalPackages; }
    }

    /// <summary>
    /// Gets the code3D package.
    /// </summary>
    public PortalPackageModel Code3DPackage
    {
      get
      {
        // A new instance is built on every call. Version comes from the entry assembly and is null
        // when there is none. PimId and PimParentId hold the same value, so Code3D forms its own
        // family. It cannot be uninstalled and asks the application to close when installed.
        var code3DPackage = new PortalPackageModel(null)
        {
          Id = Code3DPackageId,
          PimId = "59832B1D-B4E4-4A9F-811B-E5D057CADEFE",
          PimParentId = "59832B1D-B4E4-4A9F-811B-E5D057CADEFE",
          Name = "Code3D",
          Version = Assembly.GetEntryAssembly()?.GetName().Version.ToString(),
          Image = "pack://application:,,,/WARP;component/Code3D-logo.png",
          CanUninstall = false,
          CloseApplication = true,
          IsSoftware = true,
        };

        return code3DPackage;
      }
    }

    /// <summary>
    /// Gets the installed package directory.
    /// </summary>
    /// <value>The installed package directory.</value>
    private string InstalledPackageDirectory
    {
      get
      {
        // Recomputed from the resource path on every call.
        return Path.Combine(this.deviceResourceService.ResourcePath, PackagesFolderName);
      }
    }

    private string DownloadFolder
    {
      get
      {
        // Recomputed from the resource path on every call, like InstalledPackageDirectory.
        return Path.Combine(this.deviceResourceService.ResourcePath, DownloadFolderName);
      }
    }

    #endregion
    
    #region Open/Extract portal packages

    /// <summary>
    /// Gets the packages defined by the external tools.
    /// </summary>
    /// <returns>Returns the external tool packages.</returns>
    public IEnumerable<PortalPackageModel> GetExternalToolPackages()
    {
      // Sort the external tools by precedence order.
      foreach (IExternalToolSettingsProvider extToolSettings in this.externalToolsSettings.OrderBy(extTool => extTool.Order))
      {
        // For now, we only support external tools defining packages.
        if (string.IsNullOrWhiteSpace(extToolSettings.PackageId))
          continue;

        // Evaluated lazily through yield, so the registry lookup runs only as the caller
        // enumerates. Tools are read in ascending Order, and those without a PackageId are
        // skipped.
        var version = this.installedSoftwareService.GetInstalledVersion(extToolSettings.PartOfSoftwareDisplayNameInRegistry, extToolSettings.RequireExactDisplayNameMatch);

        // The required version is shown when the tool is not installed, or when the required
        // version parses and is newer than the installed one; otherwise the installed version is
        // shown. Example: installed 2.1 and required "3.0" gives "3.0"; installed 3.2 gives "3.2";
        // an unparsable required text with 2.1 installed gives "2.1".
        var package = new PortalPackageModel(extToolSettings)
        {
          PimId = extToolSettings.PackageId,
          PimParentId = extToolSettings.PackageParentId,
          Name = extToolSettings.Title,
          Version = version == null || Version.TryParse(extToolSettings.RequiredVersion, out Version requiredVersion) && requiredVersion > version ? extToolSettings.RequiredVersion : version.ToString(),
          Image = extToolSettings.Image,
          CanUninstall = false,
          IsSoftware = true,
          RequireSpecificVersion = extToolSettings.RequireSpecificVersion
        };

        yield return package;
      }
    }

    /// <summary>
    /// Gets the local package path.
    /// </summary>
    /// <param name="uri">The URI.</param>
    /// <returns>returns <see cref="System.String"/></returns>
    public string GetLocalPackagePath(Uri uri)
    {
      // The download folder is created on first use, before its path is returned.
      if (!Directory.Exists(this.DownloadFolder))
        Directory.CreateDirectory(this.DownloadFolder);

      return Path.Combine(this.DownloadFolder);
    }

    /// <summary>
    /// Check if a package is installed.
    /// </summary>
    /// <param name="pimId">The ID of the package to check.</param>
    /// <returns></returns>
    public bool IsPackageInstalled(string pimId)
    {
      // Checks the local list, which also holds the Code3D and external tool entries added at
      // load.
      return this.portalPackages.Any(p => p.PimId == pimId);
    }

    /// <summary>
    /// Install package with the specified file path.
    /// </summary>
    /// <param name="packageFilePath">The package file path.</param>
    public async Task<PortalPackageModel> InstallPackageAsync(string packageFilePath)
    {
      // The archive is unpacked into a folder beside it named after the file, for example
      // "Downloads\Foo.package" into "Downloads\Foo".
      string packageFilePathExtracted = await ExtractInstallerPackage(packageFilePath);

      var package = this.OpenPackage(packageFilePathExtracted);

      // Removes the extracted folder, found again from the archive path; the downloaded archive
      // itself is not deleted here.
      DeleteDirectory(packageFilePath);//this clean up package

      if (package == null)
      {
        // The warning names the package by its file name without the extension.
        this.messageBoxService.ShowWarning("The following package failed to install: " + Path.GetFileNameWithoutExtension(packageFilePath), "Install Package");
      }

      return package;
    }

    /// <summary>
    /// Installs the package found in the specified extracted package directory.
    /// </summary>
    /// <param name="packageDirectory">The extracted package directory.</param>
    /// <returns>Returns the installed package, or null if it could not be installed.</returns>
    private PortalPackageModel OpenPackage(string packageDirectory)
    {
      // Serializes with the uninstall task so files under the Packages folder are not changed by
      // both at once.
      lock (this.installationLock)
      {
        var infoFiles = Directory.GetFiles(packageDirectory, "*" + PackageBuilderTexts.PackageInfoFileExtension);

        // Zero or several info files in the extracted folder raise an exception rather than
        // returning null.
        if (infoFiles.Count() != 1)
          throw new Exception("The package must contain exactly one package info file.");

        var packageInfoFile = infoFiles[0];
        var package = this.serializationService.Deserialize<PortalPackageModel>(packageInfoFile);
        // Directory holding the extracted files; each part is given it as the place to copy its
        // files from.
        var filePath = Path.GetDirectoryName(packageInfoFile);

        Version minimumVersion;
        if (Version.TryParse(package.MinimumWarpVersion, out minimumVersion) && Assembly.GetExecutingAssembly().GetName().Version < minimumVersion)
        {
          this.messageBoxService.ShowWarning(string.Format("The package requires version {0} or later.", minimumVersion));
          return null;
        }

        // The shutdown is scheduled on a worker thread and fires about two seconds later, while
        // the parts below keep installing. If the dispatcher call fails, the process is killed
        // after a further second.
        if (package.CloseApplication)
        {
          Task.Run(() =>
          {
            try
            {
              Thread.Sleep(2000);
              Application.Current.Dispatcher.Invoke(() => Application.Current.Shutdown());
            }
            catch (Exception)
            {
              Thread.Sleep(1000);
              Process.GetCurrentProcess().Kill();
            }
          });
        }

        foreach (var packagePart in package.Parts)
        {
          packagePart.PackageFilesDirectory = filePath;

          // The first part that reports failure ends the install with null; the info file is then
          // not written to the Packages folder.
          var result = packagePart.Install();
          if (result == false)
            return null;
        }

        // Does nothing when the folder already exists.
        Directory.CreateDirectory(this.InstalledPackageDirectory);
        var installedPackageFilePath = Path.Combine(this.InstalledPackageDirectory, Path.GetFileName(packageInfoFile));

        // The info file is written under its original file name into the Packages folder, where
        // LoadPackages reads it on the next start.
        this.serializationService.Serialize(installedPackageFilePath, package);
        package.FilePath = installedPackageFilePath;

        if (String.IsNullOrEmpty(package.Image) == false)
        {
          var directory = filePath;

          if (directory == null)
            throw new InvalidOperationException();

          // The image is copied from the extracted folder into the Packages folder, overwriting
          // any existing file with the same name.
          File.Copy(Path.Combine(directory, package.Image), Path.Combine(this.InstalledPackageDirectory, package.Image), true);
        }

        return package;
      }
    }

    private static async Task<string> ExtractInstallerPackage(string packageFilePath)
    {
      string targetDirectory = Path.GetDirectoryName(packageFilePath);
      if (targetDirectory == null)
        throw new InvalidOperationException();

      // Target is the archive path without its extension, in the same folder.
      targetDirectory = Path.Combine(targetDirectory, Path.GetFileNameWithoutExtension(packageFilePath));

      await ExtractPackageAsync(packageFilePath, targetDirectory, 0);

      return targetDirectory;
    }

    /// <summary>
    /// On an IOException it waits 10 ms and retries. The call starts with attempt 0 and the rethrow
    /// happens once attempt reaches 3, so there are at most four tries. The last IOException is
    /// rethrown with its original stack trace; other exceptions pass through at once.
    /// </summary>
    private static async Task ExtractPackageAsync(string packageFilePath, string targetDirectory, int attempt = 0)
    {
      try
      {
        await Task.Run(() => ExtractZipFile(packageFilePath, targetDirectory));
      }
      catch (IOException ioException)
      {
        await Task.Delay(10);

        if (attempt < 3)
        {
          await ExtractPackageAsync(packageFilePath, targetDirectory, ++attempt);
        }
        else
        {
          ExceptionDispatchInfo.Capture(ioException).Throw();
        }
      }
    }

    private static void ExtractZipFile(string packageFilePath, string targetDirectory)
    {
      Directory.CreateDirectory(targetDirectory);
      // The root ends in exactly one separator, so the prefix test below cannot match a sibling
      // folder such as "Foo2" when the root is "Foo".
      string rootDirectory = Path.GetFullPath(targetDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

      using (ZipArchive archive = ZipFile.OpenRead(packageFilePath))
      {
        foreach (ZipArchiveEntry entry in archive.Entries)
        {
          string entryName = entry.FullName;
          // Each entry's path is resolved to a full path, so ".." segments are collapsed before
          // the check.
          string destination = Path.GetFullPath(Path.Combine(targetDirectory, entryName));

          // An entry resolving outside the target folder stops the extraction with
          // InvalidDataException; entries handled before it are already written.
          if (destination.StartsWith(rootDirectory, StringComparison.OrdinalIgnoreCase) == false)
            throw new InvalidDataException("The package contains an entry outside of the extraction folder.");

          // Names ending in "/" are folder entries and only create the folder; files overwrite any
          // existing file at the destination.
          if (entryName.EndsWith("/"))
            Directory.CreateDirectory(destination);
          else
            entry.ExtractToFile(destination, true);
        }
      }
    }

    private static void DeleteDirectory(string file)
    {
      var workingDirectory = Path.GetDirectoryName(file);
      if (workingDirectory == null)
        throw new InvalidOperationException();
      // Rebuilds the same sibling folder name as ExtractInstallerPackage and deletes it together
      // with its contents.
      var filesDirectory = Path.Combine(workingDirectory, Path.GetFileNameWithoutExtension(file));
      Directory.Delete(filesDirectory, true);
    }

    /// <summary>
    /// Opens the package browser in the backstage.
    /// </summary>
    private void OpenPackageBrowser()
    {
      // Opens the backstage page registered under this key; this is what the global
      // OpenPackageBrowser command runs.
      this.backstageService.Open("PackageViewModel");
    }
    #endregion

  }
}
