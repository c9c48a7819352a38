using System.ComponentModel.Composition;
using System.Linq.Expressions;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.AutomationPortal.ApplicationSettings.Services;

namespace TelriRa.AutomationPortal.Packages
{
    /// <summary>
    /// Exported through MEF as IStoreService. The importing constructor receives both settings
    /// services.
    /// </summary>
    [Export(typeof(IStoreService))]
    internal class StoreService : NotifyPropertyChanged, IStoreService
    {
        /// <summary>
        /// Fallback used when the user settings have no HomePage value.
        /// </summary>
        internal const string DefaultHomepage = @"http://www.vendor-home.example/";

        private readonly IUserSettings userSettings;
        private readonly IApplicationSettingsService applicationSettingsService;

        [ImportingConstructor]
        public StoreService(IUserSettings userSettings, IApplicationSettingsService applicationSettingsService)
        {
            this.userSettings = userSettings;
            this.applicationSettingsService = applicationSettingsService;
            // The start page is read from the application settings only here, so later changes to
            // that setting do not move the browser.
            BrowserUrl = StoreHomePageUrl;
        }

        /// <summary>
        /// This returns the store integration layer base url from the application settings.
        /// </summary>
        public string StoreIntegrationLayerBaseUrl => applicationSettingsService.SmartStoreIntegrationLayerBaseUrl;

        /// <summary>
        /// This returns the url of the smart store home page from the application settings.
        /// </summary>
        public string StoreHomePageUrl => applicationSettingsService.SmartStoreHomePageUrl;

        /// <summary>
        /// This returns the home page from the user settings, or the default home page.
        /// </summary>
        public string WelderaUrl => userSettings.GetPropertyOrDefault(SettingsConstants.HomePage, DefaultHomepage);

        /// <summary>
        /// The path for the documents api 
        /// Does not contain base url/integration layer base url.
        /// </summary>
        public string DocumentsApiPath => @"dsdownload/document/";

        /// <summary>
        /// The path for the store packages api
        /// Does not contain base url/integration layer base url.
        /// </summary>
        public string StorePackagesApiPath => @"dsdownload/packages/";

        /// <summary>
        /// Returns the URL of the currently opened store.
        /// </summary>
        public string BrowserUrl { get; set; }

        /// <summary>
        /// Instructs the browser to navigate to the given URL
        /// </summary>
        /// <param name="url">The URL to navigate to</param>
        public void Navigate(string url)
        {
            BrowserUrl = url;
            // Setting BrowserUrl through its setter raises no change notification. Only this call
            // notifies listeners of the new URL.
            FirePropertyChanged(() => BrowserUrl);
        }
    }
}
