/*
 * Gives the main toolbar the package service's shared package collection, split by view-model type
 * and update state. It also offers commands to update every device package and to open the
 * external-tools settings. MEF builds it through the importing constructor, which creates both
 * commands and subscribes to the collection's change event and the service's updates-changed
 * event. Every filtered list is a live query over that one collection, not a stored copy. Both
 * handlers therefore only raise property-change notifications, and bound views pick up the new
 * contents when they re-read the properties.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.BusyLockService;
using TelriRa.AutomationPortal.ExternalToolsSettings;
using TelriRa.AutomationPortal.Packages;
using TelriRa.AutomationPortal.Packages.ViewModels;
using TelriRa.Common.Mvvm;
using MEFedMVVM.ViewModelLocator;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.AutomationPortal.MainToolbar.Private.ViewModels
{
    [ExportViewModel(ExportName)]
    internal class InstalledPackagesViewModel : ViewModelBase
    {
        public const string ExportName = "InstalledPackagesViewModel";

        private readonly IPackageService _packageService;
        private readonly IBusyLockService _busyLockService;
        private readonly ICommand _updateAllCommand;
        private readonly IExternalToolsService _externalToolsService;
        private DelegateCommand _openExternalToolSettingsCommand;

        [ImportingConstructor]
        public InstalledPackagesViewModel(IPackageService packageService, IBusyLockService busyLockService, IExternalToolsService externalToolsService)
        {
            _packageService = packageService;
            _busyLockService = busyLockService;
            _externalToolsService = externalToolsService;
            _openExternalToolSettingsCommand = new DelegateCommand(OpenExternalToolSettings);
            // Update-all can execute only while the busy-lock service reports not busy; the
            // predicate is evaluated each time the command's CanExecute is queried.
            _updateAllCommand = new DelegateCommand(UpdateAll, () => !_busyLockService.IsBusy());
            _packageService.Packages.CollectionChanged += OnPackagesCollectionChanged;
            _packageService.PackagesWithUpdatesChanged += OnPackagesWithUpdatesChanged;
        }

        /// <summary>
        /// Installs, for every device package that has an update, the first version of it that can be installed.
        /// </summary>
        private void UpdateAll()
        {
            // ToList takes a snapshot, so the loop works on a fixed list even if an install
            // changes the collection or the HasUpdate flags the query filters on. Packages whose
            // StorePackages is null, or has no installable entry, are skipped by the
            // null-conditional calls.
            foreach (var package in UpdatedDevicePackages.ToList())
            {
                package.StorePackages?.FirstOrDefault(p => p.CanInstallPackage)?.InstallPackageCommand.Execute(null);
            }
        }

        public ICommand UpdateAllCommand => _updateAllCommand;

        public ICommand OpenExternalToolSettingsCommand => _openExternalToolSettingsCommand;

        public ObservableCollection<IPackageViewModel> Packages => _packageService.Packages;

        public IEnumerable<IPackageViewModel> SoftwarePackages => Packages.OfType<SoftwarePackageViewModel>();

        public IEnumerable<IPackageViewModel> UpdatedDevicePackages => UpdatedPackages.Where(vm => vm.HasUpdate);

        public IEnumerable<IPackageViewModel> DevicePackages => UpdatedPackages.Where(vm => !vm.HasUpdate);

        /// <summary>
        /// Holds every PackageViewModel whatever its update state. UpdatedDevicePackages and
        /// DevicePackages split it into those with and without an update, so together they contain
        /// each item exactly once.
        /// </summary>
        public IEnumerable<IPackageViewModel> UpdatedPackages => Packages.OfType<PackageViewModel>();

        public bool AnyPackagesWithUpdates => UpdatedDevicePackages.Any();

        /// <summary>
        /// Raised for both collection changes and update changes, because a HasUpdate change can
        /// move a package between DevicePackages and UpdatedDevicePackages and flip
        /// AnyPackagesWithUpdates while the collection itself stays the same.
        /// </summary>
        private void NotifyPackagesChanged()
        {
            NotifyPropertyChanged(nameof(Packages));
            NotifyPropertyChanged(nameof(SoftwarePackages));
            NotifyPropertyChanged(nameof(DevicePackages));
            NotifyPropertyChanged(nameof(UpdatedDevicePackages));
            NotifyPropertyChanged(nameof(AnyPackagesWithUpdates));
        }

        private void OpenExternalToolSettings()
        {
            _externalToolsService.ShowExternalToolsSettings();
        }

        private void OnPackagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPackagesChanged();
        }

        private void OnPackagesWithUpdatesChanged(object sender, PackagesWithUpdatesEventArgs e)
        {
            NotifyPackagesChanged();
        }
    }
}
