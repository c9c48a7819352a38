/*
 * Adds drawing-specific context to DrawingDevice instances and is exported through MEF, matched by
 * SupportedType. AddContextualInformation resolves the device's relative image path into
 * AbsoluteDrawingImageUri. DrawingPortalObjectCreatorProvider.Create hands that value on as
 * DrawingImageUri. The base then adds its general information. The base is also given a fixed
 * default catalog image path.
 */
namespace TelriRa.DrawingPlugin
{
    using System;
    using System.ComponentModel.Composition;
    using Common.Messages;
    using TelriRa.AutomationPortal.Api.Devices;
    using TelriRa.AutomationPortal.Api.ResourceDictionary;

	[Export(typeof(IDeviceInformationContextProvider))]
	internal class DrawingDeviceInformationContextProvider : DeviceInformationContextProvider
	{
		private readonly IDeviceResourceService deviceResourceService;
		private readonly IResourceDictionaryInjectorService resourceDictionaryInjectorService;

		[ImportingConstructor]
		public DrawingDeviceInformationContextProvider(
			IDeviceResourceService deviceResourceService,
			IResourceDictionaryInjectorService resourceDictionaryInjectorService,
			IMessageService messageService)
			: base(deviceResourceService, resourceDictionaryInjectorService, messageService)
		{
			this.deviceResourceService = deviceResourceService;
			this.resourceDictionaryInjectorService = resourceDictionaryInjectorService;
		}

		public override Type SupportedType
		{
			get { return typeof(DrawingDevice); }
		}

		public override void AddContextualInformation(IDevice device)
		{
			var drawingDevice = (DrawingDevice)device;
			// A null or empty relative path leaves AbsoluteDrawingImageUri untouched, so any
			// earlier value stays.
			if (!string.IsNullOrEmpty(drawingDevice.RelativeDrawingImageUri))
			{
				drawingDevice.AbsoluteDrawingImageUri = this.deviceResourceService.GetAbsoluteResourcePath(drawingDevice.RelativeDrawingImageUri, device);
			}

			// Runs after the image path is resolved, so the base sees the device with its absolute
			// path already set.
			base.AddContextualInformation(device);
		}

		protected override string GetDefaultCatalogImageUri()
		{
			return "Images/Default/Drawing.svg";
		}
	}
}
