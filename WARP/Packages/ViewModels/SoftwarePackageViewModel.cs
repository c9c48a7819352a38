/*
 * View model for one portal software package that lists the store versions sharing its
 * PimParentId, newest first, and reports whether the required tool is installed. For external
 * tools, installation is checked through the installed-software service; packages without an
 * external tool provider count as installed, while their store entries are compared with the
 * running assembly's version. Each store entry gets a delegate bound to the second
 * IsPackageInstalled overload with that entry's version. UpdateView raises change notifications
 * for the update flag, the list and every entry so bindings refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TelriRa.AutomationPortal.Api.BusyLockService;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Packages.Models;
using TelriRa.Common.Mvvm;
using TelriRa.Localization;
using TelriRa.CommonSystemServices.Registry;
using Cinch;

namespace TelriRa.AutomationPortal.Packages.ViewModels
{
    internal class SoftwarePackageViewModel : TelriRa.Common.Mvvm.ViewModelBase, IPackageViewModel
    {
        private readonly IInstalledSoftwareService installedSoftwareService;
        private readonly PortalPackageModel packageModel;
        private readonly IPackageService packageService;
        private string displayImage;
        private string badgeImage;
        private string name;
        private string description;

        private List<StorePackageViewModel> storePackages;

        public SoftwarePackageViewModel(IInstalledSoftwareService installedSoftwareService, PortalPackageModel packageModel, List<StorePackage> availablePackages,
            IPackageService packageService, IBusyLockService busyLockService, IProjectOperationsService projectOperationsService, IMessageBoxService messageBoxService)
        {
            this.installedSoftwareService = installedSoftwareService;
            this.packageModel = packageModel;
            this.packageService = packageService;
            Name = packageModel.Name;
            DisplayImage = packageModel.Image;
            // Taken from the first store package with the same parent id; null when none match.
            Description = availablePackages.FirstOrDefault(package => package.ParentId == packageModel.PimParentId)?.Description;
            // Sorted descending by PackageViewModel.ParseVersion, e.g. 2.1, 2.0, 1.9; each lambda
            // captures its own package, so each entry checks its own version.
            StorePackages = availablePackages.Where(package => package.ParentId == packageModel.PimParentId)
                .OrderByDescending(package => PackageViewModel.ParseVersion(package.Version))
                .Select(package => new StorePackageViewModel(projectOperationsService, messageBoxService, packageService, package,
                    () => IsPackageInstalled(availablePackages, package.Version), busyLockService, packageModel.CanUninstall))
                .ToList();
        }

        public string PimId => packageModel.PimId;

        public string PimParentId => packageModel.PimParentId;

        public string DisplayImage
        {
            get => displayImage;
            set
            {
                displayImage = value;
            }
        }

        public string BadgeImage
        {
            get => badgeImage;
            set
            {
                badgeImage = value;
            }
        }

        public string Name
        {
            get => name;
            set
            {
                name = value;
            }
        }

        public string Description
        {
            get => description;
            set
            {
                description = value;
            }
        }

        public string Tooltip
        {
            get
            {
                // Empty required version when the package wraps no external tool.
                string toolName = this.packageModel.ExternalToolSettingsProvider != null ? this.packageModel.ExternalToolSettingsProvider.RequiredVersion : string.Empty;
                // The second placeholder tells the user either that an isolated copy will be
                // created or that a click installs the required version.
                return string.Format(ApplicationTexts.SoftwarePackageNotInstalledTemplate, toolName, (IsInstalled ? ApplicationTexts.AutomationPortalWillCreateAnIsolatedVersionOfThisTool : ApplicationTexts.ClickToInstallTheRequiredPackageVersion));
            }
        }

        public bool IsExternalToolPackage
        {
            get => this.packageModel.ExternalToolSettingsProvider != null;
        }

        public bool IsInstalled
        {
            get => this.IsPackageInstalled(this.packageModel.Version);
        }

        public bool HasUpdate
        {
            get
            {
                // HasUpdate means the highest-version store entry can be installed; with no store
                // entries it is false.
                StorePackageViewModel newestPackage = StorePackages.OrderByDescending(v => PackageViewModel.ParseVersion(v.Version)).FirstOrDefault();
#pragma warning disable S2589 // Boolean expressions should not be gratuitous
                if (newestPackage == null)
                    return false;
#pragma warning restore S2589 // Boolean expressions should not be gratuitous

                return newestPackage.CanInstallPackage;
            }
        }

        /// <summary>
        /// Older versions are never offered here: the setter ignores input and OldStorePackages is
        /// always empty.
        /// </summary>
        public bool ShowAllVersions
        {
            get => false;
            set { }
        }

        public bool CanShowAllVersions => false;

        public List<StorePackageViewModel> StorePackages
        {
            get => storePackages;
            private set => storePackages = value;
        }

        public List<StorePackageViewModel> OldStorePackages => new List<StorePackageViewModel>();


        public void UpdateView()
        {
            FirePropertyChanged(() => HasUpdate);
            FirePropertyChanged(() => StorePackages);
            foreach (StorePackageViewModel storePackageModel in StorePackages)
                storePackageModel.FirePropertiesChanged();
        }

        /// <summary>
        /// Without an external tool provider the package always counts as installed. Otherwise an
        /// exact version match wins; failing that, a higher installed version is accepted unless
        /// RequireSpecificVersion is set. Example: required 1.2, installed 1.3 gives true only when
        /// RequireSpecificVersion is false. Version.Parse throws if the string is not a valid
        /// version.
        /// </summary>
        private bool IsPackageInstalled(string portalPackageVersion)
        {
            var provider = this.packageModel.ExternalToolSettingsProvider;
            if (provider == null)
                return true;

            List<Version> installedVersions =
                this.installedSoftwareService.GetInstalledVersions(this.packageModel.ExternalToolSettingsProvider.PartOfSoftwareDisplayNameInRegistry, this.packageModel.ExternalToolSettingsProvider.RequireExactDisplayNameMatch);

            // If the currently installed version satisfies the required version, then we are good!
            var currentVersion = Version.Parse(portalPackageVersion);
            if (installedVersions.Contains(currentVersion))
                return true;

            // At this point, the installed version was not compatible with the current required version, but we may still be OK with a higher version.
            if (this.packageModel.RequireSpecificVersion)
                return false;

            return installedVersions.Any(v => v >= Version.Parse(portalPackageVersion));
        }

        /// <summary>
        /// Called through each store entry's delegate. Without a provider, the store version is
        /// compared with the executing assembly's version, marking the entry that matches the
        /// running portal; an unparsable version gives false. With a provider, only an exact
        /// installed match counts, with no allowance for higher versions.
        /// </summary>
        private bool IsPackageInstalled(List<StorePackage> storePackages, string version)
        {
            var provider = this.packageModel.ExternalToolSettingsProvider;
            if (provider == null)
            {
                if (Version.TryParse(version, out Version storePackageVersion))
                    return Assembly.GetExecutingAssembly().GetName().Version == storePackageVersion;

                return false;
            }

            if (Version.TryParse(version, out Version portalPackageVersion))
            {
                return this.installedSoftwareService.GetInstalledVersions(this.packageModel.ExternalToolSettingsProvider.PartOfSoftwareDisplayNameInRegistry, this.packageModel.ExternalToolSettingsProvider.RequireExactDisplayNameMatch).Contains(Version.Parse(version));
            }

            return false;
        }
    }
}
