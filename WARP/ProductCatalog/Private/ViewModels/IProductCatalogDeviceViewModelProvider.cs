/*
 * Declares a factory that wraps one device in its product catalog view model.
 */
using TelriRa.AutomationPortal.Api.Devices;
using JetBrains.Annotations;

namespace TelriRa.AutomationPortal.ProductCatalog.Private.ViewModels
{
    internal interface IProductCatalogDeviceViewModelProvider
    {
        ProductCatalogDeviceViewModel Provide(IDevice device);
    }
}
