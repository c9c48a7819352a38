/*
 * Groups every store version of one portal package into a single view-model for display. The
 * constructor keeps only the available store packages that share the model's PimParentId, sorts
 * them newest first and wraps each one in a StorePackageViewModel that reads this object's
 * IsInstalled through a callback. StorePackages shows the newest version plus any installed one,
 * OldStorePackages shows the rest, and HasUpdate checks whether the newest shown version can be
 * installed. These values are computed on every read, so UpdateView has to be called after the
 * install state changes to re-announce them and refresh each shown child.
 */
namespace TelriRa.AutomationPortal.Packages.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows.Input;

    using Microsoft.Practices.Prism.Commands;

    using TelriRa.AutomationPortal.Api.BusyLockService;
    using TelriRa.AutomationPortal.Api.Project;
    using TelriRa.AutomationPortal.Packages.Models;
    using TelriRa.Common.Mvvm;

    using Cinch;

    internal class PackageViewModel : TelriRa.Common.Mvvm.ViewModelBase, IPackageViewModel
    {
        /// <summary>
        /// Source of Name, PimId and PimParentId.
        /// </summary>
        private readonly PortalPackageModel packageModel;
        /// <summary>
        /// Read by IsInstalled on every call, so the installed state is live rather than captured
        /// at construction.
        /// </summary>
        private readonly IPackageService packageService;
        private bool showAllVersions;
        /// <summary>
        /// All store versions of this package, newest first; stays this empty list when no
        /// available package matches.
        /// </summary>
        private readonly IEnumerable<StorePackageViewModel> storePackages = new List<StorePackageViewModel>();

        public PackageViewModel(
            IPackageService packageService, 
            PortalPackageModel packageModel, 
            List<StorePackage> availablePackages,
            IBusyLockService packageGuiBusyService,
            IProjectOperationsService portalProjectOperationsService,
            IMessageBoxService messageBoxService)
        {
            this.packageModel = packageModel;
            this.packageService = packageService;
            this.Name = packageModel.Name;
            // With a parent id, every available package with that ParentId becomes a version
            // entry.
            if (!string.IsNullOrEmpty(packageModel.PimParentId))
            {
                // The first match in the incoming list order supplies the description, and it need
                // not be the newest version.
                var storePackage =
                    availablePackages.FirstOrDefault(
                        package => package.ParentId == packageModel.PimParentId);

                // Sorted by parsed version in descending order so that Take(1) in StorePackages
                // yields the newest; for example 1.10 sorts above 1.9 because the comparison is
                // numeric, not textual. ToList fixes the child view-models so they are not rebuilt
                // on each enumeration.
                this.storePackages = availablePackages.Where(package => package.ParentId == packageModel.PimParentId)
                                .OrderByDescending(package => ParseVersion(package.Version))
                                .Select(package => new StorePackageViewModel(portalProjectOperationsService, messageBoxService, packageService, package, () => this.IsInstalled, packageGuiBusyService))
                                .ToList();

                if (storePackage != null)
                {
                    this.Description = storePackage.Description;
                }
            }
            else
            {
                // Without a parent id, only the first package whose ParentId equals the model's
                // null or empty value is wrapped, giving at most one entry.
                var package =
                  availablePackages.FirstOrDefault(
                      package1 => package1.ParentId == packageModel.PimParentId);
                if (package != null)
                {
                    this.storePackages = new List<StorePackageViewModel>
                    {
                        new StorePackageViewModel(
                            portalProjectOperationsService,
                            messageBoxService,
                            packageService,
                            package,
                            () => this.IsInstalled,
                            packageGuiBusyService)
                    };
                    this.Description = package.Description;
                }
            }

            this.DisplayImage = "PACKAGE_ICON_16x16";
            this.BadgeImage = "APPROVED_SMALL";
        }
        
        public string PimId
        {
            get
            {
                return this.packageModel.PimId;
            }
        }

        public string PimParentId
        {
            get
            {
                return this.packageModel.PimParentId;
            }
        }

        public string DisplayImage { get; set; }
        public string BadgeImage { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }

        public bool IsInstalled
        {
            get
            {
                // True when any installed portal package shares this parent id, whichever version
                // it is.
                return this.packageService.PortalPackages.Any(package => package.PimParentId == this.PimParentId);
            }
        }

        public List<StorePackageViewModel> StorePackages
        {
            get
            {
                // Newest version first, then the installed versions; grouping by Id keeps the
                // first occurrence. For example, versions 3.0, 2.0 and 1.0 with 2.0 installed give
                // [3.0, 2.0]; with 3.0 installed the duplicate is dropped, giving [3.0].
                return this.storePackages.Take(1)
                                         .Concat(this.storePackages.Where(sp => sp.IsInstalled))
                                         .GroupBy(sp => sp.Id)
                                         .Select(b => b.First())
                                         .ToList();
            }
        }

        public List<StorePackageViewModel> OldStorePackages
        {
            get
            {
                // The versions whose Id is not in StorePackages, so [1.0] in the example above;
                // StorePackages is rebuilt for each element checked.
                return this.storePackages.Where(this.OnlyNewVersion).ToList();
            }
        }

        public bool ShowAllVersions
        {
            get
            {
                return this.showAllVersions;
            }

            set
            {
                this.showAllVersions = value;
                // Re-announces every dependent value, ShowAllVersions included.
                this.UpdateView();
            }
        }
        
        public bool CanShowAllVersions
        {
            get
            {
                return this.OldStorePackages.Any(); 
            }
        }

        public void UpdateView()
        {
            // None of these values has a backing field that raises changes on its own, so each one
            // is notified here.
            this.FirePropertyChanged(() => this.HasUpdate);
            this.FirePropertyChanged(() => this.StorePackages);
            this.FirePropertyChanged(() => this.OldStorePackages);
            this.FirePropertyChanged(() => this.CanShowAllVersions);
            this.FirePropertyChanged(() => this.ShowAllVersions);
            // Only the children currently shown are refreshed; entries in OldStorePackages are
            // not.
            foreach (var storePackageViewModel in this.StorePackages)
            {
                storePackageViewModel.FirePropertiesChanged();
            }
        }

        public bool HasUpdate 
        {
            get
            {
                // StorePackages can hold installed extras after the newest entry, so ordering
                // again picks the highest version. With [3.0, 2.0] and 2.0 installed, 3.0 is
                // chosen.
                var latestVersion =
                    this.StorePackages.OrderByDescending(viewModel => ParseVersion(viewModel.Version)).FirstOrDefault();
                
                // Happens when no store package matched.
                if (latestVersion == null)
                {
                    return false;
                }

                // True only when that version is not installed and has a store URL.
                return latestVersion.CanInstallPackage;
            }
        }

        public ICommand ToggleShowAllVersionsCommand
        {
            get
            {
                // A new command object on each read, with no CanExecute condition.
                return new DelegateCommand(this.ExecuteToggleShowAllVersions);
            }
        }

        private bool OnlyNewVersion(StorePackageViewModel spvm)
        {
            // True when spvm's Id is not among the shown StorePackages.
            return this.StorePackages.All(sp => sp.Id != spvm.Id);
        }

        internal static Version ParseVersion(string version)
        {
            Version parsed;
            // Null or unparsable strings become 0.0 and so sort after every real version; "2.1"
            // parses to 2.1, while "beta" and a single number such as "5" both give 0.0, because
            // at least major and minor parts are required.
            return Version.TryParse(version, out parsed) ? parsed : new Version();
        }

        private void ExecuteToggleShowAllVersions()
        {
            this.ShowAllVersions = !this.ShowAllVersions;
        }
    }
}
