/*
 * WPF template selector that looks up a data template by the item's relative data template key,
 * using the resource dictionary injector service resolved from the service locator on each call.
 */
using System.Windows;
using System.Windows.Controls;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using Microsoft.Practices.ServiceLocation;

namespace TelriRa.AutomationPortal.Api.Devices
{
    public class DeviceDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var resourceDictionaryInjectorService =
                ServiceLocator.Current.GetInstance<IResourceDictionaryInjectorService>();
            // Items that are not IDevicePortalObject throw InvalidCastException.
            var portalObject = (IDevicePortalObject) item;
            var result = resourceDictionaryInjectorService.GetDataTemplate(portalObject.RelativeDataTemplateKey);

            // An empty template stands in for a missing one, so the selector never returns null.
            if (result == null)
            {
                result = new DataTemplate();
            }

            return result;
        }
    }
}
