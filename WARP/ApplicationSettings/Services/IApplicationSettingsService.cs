/*
 * Supplies three read-only string settings: a devices folder and two URLs.
 */
namespace TelriRa.AutomationPortal.ApplicationSettings.Services
{

    internal interface IApplicationSettingsService
    {
        string WarpDevicesFolder { get; }

        string SmartStoreIntegrationLayerBaseUrl { get;}

        string SmartStoreHomePageUrl { get;}
    }
}
