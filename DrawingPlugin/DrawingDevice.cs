/*
 * Describes a drawing element. It holds the initial size, the fill and stroke strings, the z-order
 * group and whether a file dialog opens when the element is created. The image path is kept
 * relative and, outside XML, as a resolved absolute path.
 */
namespace TelriRa.DrawingPlugin
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TelriRa.AutomationPortal.Api.Devices;

	[Serializable]
	public class DrawingDevice : Device
	{
		public double InitialWidth { get; set; }

		public double InitialHeight { get; set; }

		public string RelativeDrawingImageUri { get; set; }

		public string InitialFill { get; set; }

		public string InitialStroke { get; set; }

		[System.Xml.Serialization.XmlIgnore]
		public string AbsoluteDrawingImageUri { get; set; }

		public override IEnumerable<string> Files
		{
			// Appends the relative image path to the base file list, even when that path is null
			// or empty.
			get { return base.Files.Concat(new[] { this.RelativeDrawingImageUri }); }
		}

		public TelriRa.AutomationPortal.Api.Drawing.WorkspaceZIndexGroup ZIndexGroup { get; set; }

		public bool ShowImageFileDialog { get; set; }
	}
}
