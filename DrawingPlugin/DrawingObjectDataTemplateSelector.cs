/*
 * Picks the WPF data template for a DrawingPortalObject by its RelativeDataTemplateKey. It looks
 * the key up through the resource dictionary injector service from the global service locator. A
 * missing template becomes an empty DataTemplate instead of null.
 */
namespace TelriRa.DrawingPlugin
{
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Practices.ServiceLocation;
    using TelriRa.AutomationPortal.Api.ResourceDictionary;

	public class DrawingObjectDataTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			var resourceDictionaryInjectorService = ServiceLocator.Current.GetInstance<IResourceDictionaryInjectorService>();
			var drawingObject = (DrawingPortalObject)item;
			var template = resourceDictionaryInjectorService.GetDataTemplate(drawingObject.RelativeDataTemplateKey);
			if (template == null)
			{
				template = new DataTemplate();
			}

			return template;
		}
	}
}
