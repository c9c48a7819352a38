/*
 * Resolves a WPF data template for a device portal object by asking the located resource
 * dictionary injector service for the template stored under the item's relative key. When no
 * template is found it returns an empty DataTemplate, so the result is never null.
 */
using System.Windows;

namespace TelriRa.IODeviceTypePlugin
{
    using AutomationPortal.Api.Data;
    using AutomationPortal.Api.ResourceDictionary;
    using Microsoft.Practices.ServiceLocation;

    public class DeviceDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var resourceDictionaryInjectorService = ServiceLocator.Current.GetInstance<IResourceDictionaryInjectorService>();
            // The item must implement IDevicePortalObject; any other type throws on this cast.
            var devicePortalObject = (IDevicePortalObject)item;
            var template = resourceDictionaryInjectorService.GetDataTemplate(devicePortalObject.RelativeDataTemplateKey);

            if (template == null)
            {
                template = new DataTemplate();
            }

            return template;
        }
    }
}
