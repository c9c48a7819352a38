/*
 * Holds the locator key for the product catalog view model.
 */
namespace TelriRa.AutomationPortal.ProductCatalog.Private.ViewModels
{
    internal static class ViewModelLocatorConstants
    {
        public const string ProductCatalogViewModel = "ProductCatalogViewModel";
    }
}
