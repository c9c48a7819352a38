/*
 * Property grid editor that shows its value with the template stored under the hex value template
 * key.
 */
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;

namespace BFIDeviceTypePlugin.PropertyGrid
{
    public class HexValuePropertyEditor : PropertyEditor
    {
        private const string TemplateKey = "HexValuePropertyTemplate";

        public override object ValueTemplateKey => TemplateKey;
    }
}
