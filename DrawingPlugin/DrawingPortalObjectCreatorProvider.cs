/*
 * Creates DrawingPortalObject instances for DrawingDevice devices through MEF. Create copies the
 * device, the dialog flag, the template key and the resolved absolute image path, turning an empty
 * path into null. CreateFromImport attaches only the device and uses the paths for nothing beyond
 * a null check. OnCopied does nothing.
 */
namespace TelriRa.DrawingPlugin
{
    using System;
    using System.ComponentModel.Composition;
    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Devices;

	[Export(typeof(IPortalObjectCreatorProvider))]
	internal class DrawingPortalObjectCreatorProvider : IPortalObjectCreatorProvider
	{
		public Type SupportedType
		{
			get { return typeof(DrawingDevice); }
		}

		public IPortalObject Create(IDevice device)
		{
			var drawingDevice = (DrawingDevice)device;
			return new DrawingPortalObject
			{
				Device = (Device)device,
				ShowImageFileDialog = drawingDevice.ShowImageFileDialog,
				RelativeDataTemplateKey = device.RelativeDataTemplateKey,
				DrawingImageUri = string.IsNullOrEmpty(drawingDevice.AbsoluteDrawingImageUri) ? null : drawingDevice.AbsoluteDrawingImageUri,
			};
		}

		public IPortalObject CreateFromImport(IDevice device, string[] projectPaths, bool absolutePath)
		{
			if (projectPaths == null)
			{
				throw new ArgumentNullException("projectPaths");
			}

			return new DrawingPortalObject { Device = (Device)device };
		}

		public void OnCopied(IPortalObject portalObject)
		{
		}
	}
}
