/*
 * Property grid model for a generic CODESYS slave object, exported through MEF, in which each
 * property reads and writes straight through to the wrapped Model. The read and write offsets
 * appear as hex strings and use StringToHexConverter, whose ConvertFrom turns hex input into
 * decimal text that the setters then parse. The device description file is read-only, and the
 * image source is chosen with a file browser editor.
 */
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.PropertyGrid;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;
using GenericDeviceTypePlugin.Converters;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace GenericDeviceTypePlugin.PropertyGrid
{
    [Export(typeof(IPropertyGridModel))]
    internal class GenericCodesysSlaveObjectPropertyGridModel : PropertyGridModel<GenericCodesysSlaveObject>
    {
        [CategoryResource(@"PropertyGrid_Category_Identification", typeof(ApiTexts))]
        [DisplayNameResource(@"PropertyGrid_Property_Name", typeof(ApiTexts))]
        public string Name
        {
            get => Model.Name;
            set => Model.Name = value;
        }

        [CategoryResource(@"IO_PropertyGrid_Category", typeof(PluginTexts))]
        [DisplayNameResource(@"InputSize_PropertyGrid", typeof(PluginTexts))]
        public int InputSize
        {
            get => Model.InputSize;
            set => Model.InputSize = value;
        }

        [CategoryResource(@"IO_PropertyGrid_Category", typeof(PluginTexts))]
        [DisplayNameResource(@"InputOffset_PropertyGrid", typeof(PluginTexts))]
        [TypeConverter(typeof(StringToHexConverter))]
        public string InputOffset
        {
            // Gives hex digits with no prefix, e.g. a read offset of 16 becomes 10.
            get => Model.ReadOffset.ToString(@"X");
            // Parses decimal text, matching what StringToHexConverter.ConvertFrom returns. For
            // example, input 0x10 becomes 16 there and is stored as 16, while text that is not
            // decimal throws FormatException.
            set => Model.ReadOffset = int.Parse(value);
        }

        [CategoryResource(@"IO_PropertyGrid_Category", typeof(PluginTexts))]
        [DisplayNameResource(@"OutputSize_PropertyGrid", typeof(PluginTexts))]
        public int OutputSize
        {
            get => Model.OutputSize;
            set => Model.OutputSize = value;
        }

        [CategoryResource(@"IO_PropertyGrid_Category", typeof(PluginTexts))]
        [DisplayNameResource(@"OutputOffset_PropertyGrid" ,typeof(PluginTexts))]
        [TypeConverter(typeof(StringToHexConverter))]
        public string OutputOffset
        {
            get => Model.WriteOffset.ToString(@"X");
            // Uses the same round trip as InputOffset, for the write offset: hex digits out,
            // decimal text in.
            set => Model.WriteOffset = int.Parse(value);
        }

        [CategoryResource("GenericDevice_PropertyGrid_Category", typeof(PluginTexts))]
        [DisplayNameResource(@"ImageSource_PropertyGrid", typeof(PluginTexts))]
        [Editor(typeof(FileBrowserPropertyEditor), typeof(PropertyEditor))]
        public string ImageSource
        {
            // Shows and stores the absolute image path directly, so a path picked in the file
            // browser editor goes to the model unchanged.
            get => Model.AbsoluteImageSourcePath;
            set => Model.AbsoluteImageSourcePath = value;
        }

        [CategoryResource("GenericDevice_PropertyGrid_Category", typeof(PluginTexts))]
        [DisplayNameResource(@"DevDescFile_PropertyGrid", typeof(PluginTexts))]
        [ReadOnly(true)]
        public string DevDescFile
        {
            // There is only a getter, in line with the ReadOnly attribute, so the grid cannot
            // change the description file path.
            get => Model.AbsoluteDevDescFile;
        }
    }
}
