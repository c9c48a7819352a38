/*
 * View model for an image or drawing element on the workspace, built around a DrawingDevice. Most
 * visual properties go through the base GetValue/SetValue; image paths, stretch and stroke
 * thickness use backing fields with FirePropertyChanged. Colors are held twice, as Fill/Stroke
 * brushes for display and as BackColor/ForeColor strings that are serialized, and each setter
 * updates its twin. SaveProjectFiles copies the image into the project and records a relative
 * path, which SetAbsolutProjectFilePaths later turns back into an absolute DrawingImageUri.
 * OnDeviceUpdated fills any still-null brush from the device's initial colors.
 */
namespace TelriRa.DrawingPlugin
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using Microsoft.Win32;
    using TelriRa.AutomationPortal.Api;
    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Devices;
    using TelriRa.AutomationPortal.Api.Drawing;
    using TelriRa.AutomationPortal.Api.IO;
    using TelriRa.AutomationPortal.Api.Project;
	using FontFamily = System.Windows.Media.FontFamily;

	public class DrawingPortalObject : DevicePortalObject, IDrawingObject, IFormattableObject, IProjectFileOwner
	{
		/// <summary>
		/// Marker looked for inside DrawingImageUri when no relative path is stored; see
		/// SetAbsolutProjectFilePaths.
		/// </summary>
		private const string GlobalResourceUri = "#00000000";
		private Brush fill;
		private string drawingImageUri;
		private Stretch imageStretch;
		private Color initialBackground;
		private Color initialForeground;
		private Brush stroke;
		private HorizontalAlignment horizontalAlignment;
		private VerticalAlignment verticalAlignment;
		private string relativeDrawingImageUri;
		private double strokeThickness;
		private bool showImageFileDialog;

		/// <summary>
		/// Setting IsLeftAligned here also sets HorizontalAlignment to Left, and setting
		/// FontFamilyName also builds the FontFamily object.
		/// </summary>
		public DrawingPortalObject()
		{
			this.Title = "Image";
			this.ImageStretch = Stretch.Uniform;
			this.FontFamilyName = "Arial";
			this.StrokeThickness = 2;
			this.FontSize = 12;
			this.FontBrush = Brushes.Black;
			this.Text = "Drawing text";
			this.IsLeftAligned = true;
		}

		public bool HasThickness
		{
			get { return true; }
		}

		public string Title
		{
			get { return this.GetValue(() => this.Title); }
			set { base.SetValue(() => this.Title, value); }
		}

		public string Text
		{
			get { return this.GetValue(() => this.Text); }
			set { base.SetValue(() => this.Text, value); }
		}

		public string BackColor
		{
			get { return this.GetValue(() => this.BackColor); }
			set
			{
				// Fill is rebuilt from the string only when SetValue returns true, and unparsable
				// text gives a white brush. Fill's setter writes BackColor back, so the two stop
				// updating each other only once SetValue returns false.
				if (this.SetValue(() => this.BackColor, value))
				{
					this.Fill = ConvertToBrush(value, Colors.White);
				}
			}
		}

		public string ForeColor
		{
			get { return this.GetValue(() => this.ForeColor); }
			set
			{
				if (this.SetValue(() => this.ForeColor, value))
				{
					// Works like BackColor, but the fallback for unparsable text is white here,
					// while OnDeviceUpdated uses black for a missing initial stroke.
					this.Stroke = ConvertToBrush(value, Colors.White);
				}
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public Brush Fill
		{
			get { return this.GetValue(() => this.Fill); }
			set
			{
                if (this.SetValue(() => this.Fill, value))
				{
					// A SolidColorBrush's ToString gives its color as hex text such as #FF0000FF,
					// which ConvertToBrush parses back. A null brush is stored as white text.
					if (value != null)
					{
						this.BackColor = value.ToString();
					}
					else
					{
						this.BackColor = "#FFFFFF";
					}
				}
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public Brush Stroke
		{
			get { return this.GetValue(() => this.Stroke); }
			set
			{
                if (this.SetValue(() => this.Stroke, value))
				{
					// Mirrors Fill: the brush text goes to ForeColor, and null becomes white text.
					if (value != null)
					{
						this.ForeColor = value.ToString();
					}
					else
					{
						this.ForeColor = "#FFFFFF";
					}
				}
			}
		}

		public string RelativeDrawingImageUri
		{
			get { return this.relativeDrawingImageUri; }
			set
			{
				this.relativeDrawingImageUri = value;
				this.FirePropertyChanged(() => this.RelativeDrawingImageUri);
			}
		}

		/// <summary>
		/// Absolute path of the image in use, set by the file dialog, by the creator provider and
		/// by both project path methods.
		/// </summary>
		public string DrawingImageUri
		{
			get { return this.drawingImageUri; }
			set
			{
				this.drawingImageUri = value;
				this.FirePropertyChanged(() => this.DrawingImageUri);
			}
		}

		public Stretch ImageStretch
		{
			get { return this.imageStretch; }
			set
			{
				this.imageStretch = value;
				this.FirePropertyChanged(() => this.ImageStretch);
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		private DrawingDevice DrawingDevice
		{
			get { return this.Device as DrawingDevice; }
		}

		/// <summary>
		/// Hides the base member and reads from the attached DrawingDevice; the empty private
		/// setter throws away any write.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public new double InitialWidth
		{
			get { return this.DrawingDevice.InitialWidth; }
			private set { }
		}

		[System.Xml.Serialization.XmlIgnore]
		public new double InitialHeight
		{
			get { return this.DrawingDevice.InitialHeight; }
			private set { }
		}

		/// <summary>
		/// Image selection is offered only when ShowImageFileDialog, copied from the device at
		/// creation, is true.
		/// </summary>
		public bool CanSelectImage
		{
			get { return this.ShowImageFileDialog; }
		}

		public void SelectImage()
		{
			this.SelectImageFile();
		}

		[System.Xml.Serialization.XmlIgnore]
		public new string InitialFill
		{
			get { return this.DrawingDevice.InitialFill; }
			private set { }
		}

		[System.Xml.Serialization.XmlIgnore]
		public new string InitialStroke
		{
			get { return this.DrawingDevice.InitialStroke; }
			private set { }
		}

		[System.Xml.Serialization.XmlIgnore]
		public FontFamily FontFamily
		{
			get { return this.GetValue(() => this.FontFamily); }
			set { base.SetValue(() => this.FontFamily, value); }
		}

		public string FontFamilyName
		{
			get { return this.GetValue(() => this.FontFamilyName); }
			set
			{
				// Each name change also replaces FontFamily, so the serialized name and the
				// non-serialized FontFamily stay in step.
				base.SetValue(() => this.FontFamilyName, value);
				this.FontFamily = new FontFamily(value);
			}
		}

		public double FontSize
		{
			get { return this.GetValue(() => this.FontSize); }
			set { base.SetValue(() => this.FontSize, value); }
		}

		public double StrokeThickness
		{
			get { return this.strokeThickness; }
			set
			{
				this.strokeThickness = value;
				this.FirePropertyChanged(() => this.StrokeThickness);
			}
		}

		public bool IsBold
		{
			// Bold is stored as FontWeight, which is XmlIgnore'd, so this boolean is the form that
			// is serialized.
			get { return this.FontWeight == FontWeights.Bold; }
			set
			{
				this.FontWeight = value ? FontWeights.Bold : FontWeights.Normal;
				this.FirePropertyChanged(() => this.IsBold);
			}
		}

		public bool IsItalic
		{
			get { return this.FontStyle == FontStyles.Italic; }
			set
			{
				this.FontStyle = value ? FontStyles.Italic : FontStyles.Normal;
				this.FirePropertyChanged(() => this.IsItalic);
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public bool IsLeftAligned
		{
			get { return this.GetValue(() => this.IsLeftAligned); }
			set
			{
				if (this.SetValue(() => this.IsLeftAligned, value) && value)
				{
					this.HorizontalAlignment = HorizontalAlignment.Left;
				}
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public bool IsCenterAligned
		{
			get { return this.GetValue(() => this.IsCenterAligned); }
			set
			{
				if (this.SetValue(() => this.IsCenterAligned, value) && value)
				{
					this.HorizontalAlignment = HorizontalAlignment.Center;
				}
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public bool IsRightAligned
		{
			get { return this.GetValue(() => this.IsRightAligned); }
			set
			{
				if (this.SetValue(() => this.IsRightAligned, value) && value)
				{
					this.HorizontalAlignment = HorizontalAlignment.Right;
				}
			}
		}

		public HorizontalAlignment HorizontalAlignment
		{
			get { return this.GetValue(() => this.HorizontalAlignment); }
			set
			{
				// On a change, each flag is set to whether it matches the new value, so at most
				// one stays true. For example, Center clears IsLeftAligned and sets
				// IsCenterAligned. Switching a flag on sets the alignment back, while switching
				// one off alone leaves the alignment unchanged.
				if (this.SetValue(() => this.HorizontalAlignment, value))
				{
					this.IsLeftAligned = value == HorizontalAlignment.Left;
					this.IsCenterAligned = value == HorizontalAlignment.Center;
					this.IsRightAligned = value == HorizontalAlignment.Right;
				}
			}
		}

		public VerticalAlignment VerticalAlignment
		{
			get { return this.GetValue(() => this.VerticalAlignment); }
			set { base.SetValue(() => this.VerticalAlignment, value); }
		}

		[System.Xml.Serialization.XmlIgnore]
		public FontWeight FontWeight
		{
			get { return this.GetValue(() => this.FontWeight); }
			set { base.SetValue(() => this.FontWeight, value); }
		}

		[System.Xml.Serialization.XmlIgnore]
		public FontStyle FontStyle
		{
			get { return this.GetValue(() => this.FontStyle); }
			set { base.SetValue(() => this.FontStyle, value); }
		}

		public bool ShowImageFileDialog
		{
			get { return this.showImageFileDialog; }
			set { this.showImageFileDialog = value; }
		}

		public override WorkspaceZIndexGroup ZIndexGroup
		{
			// Taken from the device, so it cannot be changed on the portal object.
			get { return this.DrawingDevice.ZIndexGroup; }
		}

		/// <summary>
		/// Rebuilds the absolute DrawingImageUri from the project-relative path. With no relative
		/// path but an absolute one containing GlobalResourceUri, the text from its last occurrence
		/// to the end first becomes the relative path. Without a relative path, DrawingImageUri is
		/// left as it is.
		/// </summary>
		public void SetAbsolutProjectFilePaths(IProjectPropertiesService projectPropertiesService)
		{
			if (string.IsNullOrEmpty(this.RelativeDrawingImageUri) && !string.IsNullOrEmpty(this.DrawingImageUri))
			{
				if (this.DrawingImageUri.Contains(GlobalResourceUri))
				{
					this.RelativeDrawingImageUri = this.DrawingImageUri.Substring(
						this.DrawingImageUri.LastIndexOf(GlobalResourceUri, StringComparison.Ordinal));
				}
			}

			if (!string.IsNullOrEmpty(this.RelativeDrawingImageUri))
			{
				this.DrawingImageUri = projectPropertiesService.GetAbsolutePath(this.RelativeDrawingImageUri);
			}
		}

		/// <summary>
		/// Copies the current image into the project's Files folder, stores the copy's
		/// project-relative path and points DrawingImageUri at the copy, so later saves and path
		/// rebuilds use the project copy.
		/// </summary>
		public void SaveProjectFiles(IProjectFileService projectFileService, IProjectPropertiesService projectPropertiesService)
		{
			if (!string.IsNullOrEmpty(this.DrawingImageUri))
			{
				var imageUri = projectFileService.CopyFileToProjectFolder(this.DrawingImageUri, "Files");
				this.RelativeDrawingImageUri = projectPropertiesService.GetRelativePath(imageUri);
				this.DrawingImageUri = imageUri;
			}
		}

		/// <summary>
		/// With the dialog flag set, closing the file dialog without a choice cancels creation by
		/// returning false; otherwise the base decides. Without the flag it returns true and
		/// base.OnCreating is not called.
		/// </summary>
		public override bool OnCreating()
		{
			if (this.ShowImageFileDialog)
			{
				if (!this.SelectImageFile())
				{
					return false;
				}

				return base.OnCreating();
			}

			return true;
		}

		private bool SelectImageFile()
		{
			bool? result;
			var openFileDialog = new OpenFileDialog();
			// A filter string is one description|pattern pair: the localized description, then the
			// image extensions.
			openFileDialog.Filter = ApiTexts.PropertyGrid_FileBrowseDialogFilter + "|*.png;*.bmp;*.jpg;*.jpeg;*.emf;*.gif";
			result = openFileDialog.ShowDialog();
			// ShowDialog returns null or false when no file was chosen, and DrawingImageUri
			// changes only on true.
			if (!result.HasValue || !result.Value)
			{
				return false;
			}

			this.DrawingImageUri = openFileDialog.FileName;
			return true;
		}

		protected override void OnDeviceUpdated()
		{
			// Set before the base update runs.
			this.ModelInitialized = true;

			base.OnDeviceUpdated();
			
			// Brushes are filled in only while still null, so colors already restored through
			// BackColor/ForeColor are kept. The defaults are a white fill and a black stroke.
			if (this.Fill == null)
			{
				this.Fill = ConvertToBrush(this.InitialFill, Colors.White);
			}

			if (this.Stroke == null)
			{
				this.Stroke = ConvertToBrush(this.InitialStroke, Colors.Black);
			}
		}

		/// <summary>
		/// Parses a color string with the WPF ColorConverter into a frozen SolidColorBrush. Null
		/// text, unparsable text (the converter's exception is swallowed) or a null result give a
		/// frozen brush of defaultBrush instead. Freezing makes the brush immutable and usable
		/// across threads.
		/// </summary>
		private static Brush ConvertToBrush(string initialBrush, Color defaultBrush)
		{
			if (initialBrush != null)
			{
				try
				{
					var brush = ColorConverter.ConvertFromString(initialBrush);
					if (brush != null)
					{
						var solidColorBrush = new SolidColorBrush((Color)brush);
						solidColorBrush.Freeze();
						return solidColorBrush;
					}
				}
				catch
				{
				}
			}

			var defaultSolidColorBrush = new SolidColorBrush(defaultBrush);
			defaultSolidColorBrush.Freeze();
			return defaultSolidColorBrush;
		}
	}
}
