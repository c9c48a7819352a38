namespace TelriRa.AutomationPortal.ApplicationSettings.Services
{
    using System.Composition;

    internal interface IApplicationSettingsService
    {
        string WarpDevicesFolder { get; }

        string SmartStoreIntegrationLayerBaseUrl { get;}

        string SmartStoreHomePageUrl { get;}
    }
}
