/*
 * Describes one package for display: its identifier and parent identifier, name, images,
 * description and installed state, current and old store package versions, an update flag, and a
 * show-all-versions toggle guarded by CanShowAllVersions.
 */
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Packages.ViewModels
{
    public interface IPackageViewModel
    {
        string PimId { get; }

        string PimParentId { get; }

        string Name { get; }

        string DisplayImage { get; }

        string BadgeImage { get; }

        string Description { get; }

        bool IsInstalled { get; }

        List<StorePackageViewModel> StorePackages { get; }

        List<StorePackageViewModel> OldStorePackages { get; }

        void UpdateView();

        bool HasUpdate { get; }

        bool ShowAllVersions { get; set; }

        bool CanShowAllVersions { get; }
    }
}
