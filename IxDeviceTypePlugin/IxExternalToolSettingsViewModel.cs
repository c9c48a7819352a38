namespace TelriRa.IxDeviceTypePlugin
{
    using TelriRa.Common.Mvvm;
    using TelriRa.AutomationPortal.Api.UserSettings;
    using MEFedMVVM.ViewModelLocator;
    using System.ComponentModel.Composition;
    using System.IO;

    /// <summary>
    /// Represents the view model of the settings view.
    /// </summary>
    [ExportViewModel("IxExternalToolSettingsViewModel")]
    internal class IxExternalToolSettingsViewModel : ViewModelBase, ICommittable
    {
        /// <summary>
        /// Must equal the name given to ExportViewModel, since the view locates this view model by
        /// that string.
        /// </summary>
        public const string ExportName = "IxExternalToolSettingsViewModel";
        private readonly IUserSettings settings;
        private string developerPath;
        private bool isDeveloperMode;

        [ImportingConstructor]
        public IxExternalToolSettingsViewModel(IUserSettings settings)
        {
            this.settings = settings;
            this.developerPath = settings.GetPropertyOrDefault(IxSettings.IxDeveloperPath, TelriRa.IxDeviceTypePlugin.Api.IxExternalTool.IxDefaultPath);
            // bool.Parse accepts only "True" or "False" in any case. Any other stored text throws
            // FormatException here.
            this.isDeveloperMode = bool.Parse(settings.GetPropertyOrDefault(IxSettings.IsDeveloperMode, "False"));
        }

        /// <summary>
        /// Gets or sets the developer path of the user.
        /// </summary>
        /// <value>The developer path of the user.</value>
        public string IxDeveloperPath
        {
            get
            {
                return this.developerPath;
            }

            set
            {
                if (this.developerPath == value)
                {
                    return;
                }

                this.developerPath = value;
                this.FirePropertyChanged(() => this.IxDeveloperPath);
                // IsValid is derived from the path, so bound views must be told to re-query it
                // whenever the path changes.
                this.FirePropertyChanged(() => this.IsValid);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public bool IsValid => File.Exists(this.IxDeveloperPath);

        /// <summary>
        /// There is no setter, so Commit writes back the value read at construction.
        /// </summary>
        public bool IsDeveloperMode => this.isDeveloperMode;

        /// <summary>
        /// Commits this instance to the settings.
        /// </summary>
        public void Commit()
        {
            // The path is stored as entered, whether or not IsValid holds.
            this.settings.SetProperty(IxSettings.IxDeveloperPath, this.IxDeveloperPath);
            this.settings.SetProperty(IxSettings.IsDeveloperMode, this.IsDeveloperMode.ToString());
        }
    }
}
