/*
 * Manages portal packages: mapping a URI to its local path, checking installation by identifier,
 * installing and uninstalling. It exposes the package models and observable view models, counts of
 * packages with updates and of non-installed packages, and events when the update set or installed
 * set changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Packages.Models;
using TelriRa.AutomationPortal.Packages.ViewModels;

namespace TelriRa.AutomationPortal.Packages
{
    public interface IPackageService
    {
        string GetLocalPackagePath(Uri uri);

        bool IsPackageInstalled(string pimId);

        /// <summary>
        /// The file-path overload returns the installed package model, while the download overload
        /// returns no result.
        /// </summary>
        Task<PortalPackageModel> InstallPackageAsync(string packageFilePath);

        Task InstallPackageAsync(IPackageDownload packageDownload);

        Task UninstallPackageAsync(string package);

        List<PortalPackageModel> PortalPackages { get; }

        ObservableCollection<IPackageViewModel> Packages { get; }

        event EventHandler<PackagesWithUpdatesEventArgs> PackagesWithUpdatesChanged;

        int PackagesWithUpdatesCount { get; }

        event EventHandler<EventArgs> InstalledPackagesChanged;

        int NonInstalledPackagesCount { get; }
    }
}
