/*
 * Exposes store URLs and API paths, a settable browser URL with change notification, and a
 * Navigate call that accepts any URL.
 */
using System.ComponentModel;

namespace TelriRa.AutomationPortal.Packages
{
    public interface IStoreService : INotifyPropertyChanged
    {
        string StoreIntegrationLayerBaseUrl { get; }

        string StoreHomePageUrl { get; }

        string WelderaUrl { get; }

        string DocumentsApiPath { get; }

        string StorePackagesApiPath { get; }

        string BrowserUrl { get; set; }

        void Navigate(string url);
    }
}
