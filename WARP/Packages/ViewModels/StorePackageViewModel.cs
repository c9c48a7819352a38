/*
 * Wraps one version of a store package for the store view and drives its install and uninstall
 * actions. Installing only points the store service at the package's page, or at its direct
 * download when the process was started with -developmentdownload, and then opens the backstage
 * app store. Uninstalling refuses while a project is open, asks for confirmation through a
 * remember-choice dialog, and awaits the package service while IsUninstalling drives the command
 * states. The installed state combines the owner's callback with the package service's check by
 * Id, and busy-lock changes are re-announced as IsNotBusy.
 */
namespace TelriRa.AutomationPortal.Packages.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Input;

    using Localization;

    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.ServiceLocation;

    using TelriRa.AutomationPortal.Api.BusyLockService;
    using TelriRa.AutomationPortal.Api.Interfaces;
    using TelriRa.AutomationPortal.Api.Project;
    using TelriRa.AutomationPortal.Ribbon;
    using TelriRa.AutomationPortal.Texts;
    using TelriRa.Common.Mvvm;

    using Cinch;

    /// <summary>
    /// Represents a package in the store view.
    /// </summary>
    [CLSCompliant(false)]
    public class StorePackageViewModel : TelriRa.Common.Mvvm.ViewModelBase
    {
        /// <summary>
        /// Key under which the remembered answer to the uninstall confirmation is stored and looked
        /// up.
        /// </summary>
        private const string ConfirmUninstallPackageDialogChoiceName = "ConfirmUninstallPackageDialogChoiceName";

        private readonly IProjectOperationsService projectOperationsService;
        private readonly IMessageBoxService messageBoxService;
        private readonly IPackageService packageService;
        private readonly IBusyLockService packageGuiBusyService;
        private readonly StorePackage storePackage;
        /// <summary>
        /// Defaults to true; when false, an installed version reports InstalledAndCannotUninstall
        /// instead of allowing uninstall.
        /// </summary>
        private readonly bool canUninstall;
        private readonly IBackstageService backstageService;
        /// <summary>
        /// Supplied by the owner; IsInstalled requires this and the per-Id check to both be true.
        /// </summary>
        private readonly Func<bool> isSoftwareInstalledFunc;
        private bool isUninstalling;

        public StorePackageViewModel(IProjectOperationsService projectOperationsService, IMessageBoxService messageBoxService, IPackageService packageService, StorePackage storePackage,
            Func<bool> isSoftwareInstalledFunc, IBusyLockService busyLockService, bool canUninstall = true)
        {
            this.projectOperationsService = projectOperationsService;
            this.packageGuiBusyService = busyLockService;
            this.InstallPackageCommand = new DelegateCommand(this.OnInstallPackage);
            this.isSoftwareInstalledFunc = isSoftwareInstalledFunc;
            this.packageService = packageService;
            this.canUninstall = canUninstall;
            this.messageBoxService = messageBoxService;
            // Resolved from the service locator, so ServiceLocator.Current must be set before any
            // instance is built.
            this.backstageService = ServiceLocator.Current.GetInstance<IBackstageService>();
            this.storePackage = storePackage;
            // Lets IsNotBusy bindings update whenever the busy lock changes.
            this.packageGuiBusyService.PropertyChanged += this.PackageGuiBusyServicePropertyChanged;
            this.UninstallPackageCommand = new DelegateCommand(this.OnUninstallPackage);
        }

        private void PackageGuiBusyServicePropertyChanged(object _, PropertyChangedEventArgs e)
        {
            // Other property changes raised by the busy service are ignored.
            if (e is BusyLockPropertyChangedEventArgs)
            {
                this.NotifyPropertyChanged("IsNotBusy");
            }
        }

        public string Id
        {
            get
            {
                return storePackage.Id;
            }
        }

        public string ParentId
        {
            get
            {
                return storePackage.ParentId;
            }
        }

        public bool IsInstalled
        {
            get
            {
                // A version counts as installed only if the package family is installed and this
                // exact Id is; when a different version of the family is installed, this returns
                // false.
                return this.isSoftwareInstalledFunc() && packageService.IsPackageInstalled(storePackage.Id);
            }
        }

        public bool IsNotBusy
        {
            get
            {
                return !this.packageGuiBusyService.IsBusy();
            }
        }

        public ICommand InstallPackageCommand { get; private set; }

        public bool CanInstallPackage
        {
            get
            {
                // ItemUrl is the default navigation target of OnInstallPackage, so without it
                // installing is not offered.
                return !IsInstalled && !string.IsNullOrEmpty(this.storePackage.ItemUrl);
            }
        }

        public ICommand UninstallPackageCommand { get; private set; }

        public bool CanUninstallPackage
        {
            get
            {
                return this.canUninstall && this.IsInstalled && !this.IsUninstalling;
            }
        }

        public bool InstalledAndCannotUninstall
        {
            get
            {
                return this.IsInstalled && !this.canUninstall;
            }
        }

        public string Version
        {
            get
            {
                return this.storePackage.Version;
            }
        }

        public bool IsUninstalling
        {
            get
            {
                return this.isUninstalling;
            }

            set
            {
                // The other flags are re-announced as well, so bound buttons re-evaluate when an
                // uninstall starts and again when it ends.
                this.isUninstalling = value;
                this.FirePropertyChanged(() => this.IsInstalled);
                this.FirePropertyChanged(() => this.CanUninstallPackage);
                this.FirePropertyChanged(() => this.CanInstallPackage);
                this.FirePropertyChanged(() => this.IsUninstalling);
            }
        }

        public void FirePropertiesChanged()
        {
            // An empty property name tells bindings that every property may have changed.
            this.NotifyPropertyChanged(string.Empty);
        }

        private void OnInstallPackage()
        {
            var portalStore = ServiceLocator.Current.GetInstance<IStoreService>();
            
            // Each argument is lower-cased, so the switch matches in any letter case.
            if (Environment.GetCommandLineArgs().Any(s => s.ToLower() == "-developmentdownload"))
            {
                portalStore.Navigate(this.storePackage.ContentDownloadUri);
            }
            else
            {
                portalStore.Navigate(this.storePackage.ItemUrl);
            }

            // Runs after navigation so the app store page opens with the chosen target.
            this.backstageService.Open(ApplicationTexts.AppStore);
        }

        private async void OnUninstallPackage()
        {
            // Checked only in debug builds; release builds go on regardless.
            Debug.Assert(!this.IsUninstalling, "!this.IsUninstalling");
            // Refuses to uninstall while a project is open and only informs the user.
            if (this.projectOperationsService.IsProjectOpen)
            {
                this.messageBoxService.ShowInformation(PortalTexts.CloseProjectBeforeUninstallingPackage);
                return;
            }

            var rememberChoiceMessageBoxService = ServiceLocator.Current.GetInstance<IRememberChoiceMessageBoxService>();
            // Can return a stored answer without showing the dialog.
            bool? result = rememberChoiceMessageBoxService.ShowYesNoOrGetStoredChoice(
                ConfirmUninstallPackageDialogChoiceName, 
                string.Format(ApplicationTexts.UninstallPackageDialogCaption, this.storePackage.Name, this.storePackage.Version), 
                ApplicationTexts.UninstallPackageDialogMessage);

            // Both false and null cancel; only an explicit yes proceeds.
            if (result != true)
            {
                return;
            }

            // Set before awaiting so CanUninstallPackage is false for the whole operation.
            this.IsUninstalling = true;
            try
            {
                // Resolved from the locator here, while the injected packageService serves the
                // IsInstalled checks.
                var packageService = ServiceLocator.Current.GetInstance<IPackageService>();
                await packageService.UninstallPackageAsync(this.storePackage.Id);
            }
            catch (Exception ex)
            {
                // The method is async void, so a failure here would not reach any caller; it is
                // shown to the user instead.
                this.messageBoxService.ShowError(ex.Message);
            }
            finally
            {
                // Runs after both success and failure, re-enabling the commands and refreshing the
                // installed state.
                this.IsUninstalling = false;
            }
        }
    }
}
