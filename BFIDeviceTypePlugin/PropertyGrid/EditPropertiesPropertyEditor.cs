/*
 * Property grid editor whose only behaviour is to show its value with the "DialogPropertyTemplate"
 * template key.
 */
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;

namespace BFIDeviceTypePlugin.PropertyGrid
{
    internal class EditPropertiesPropertyEditor: PropertyEditor
    {
        private const string DialogValueTemplateKey = "DialogPropertyTemplate";

        public override object ValueTemplateKey => "DialogPropertyTemplate";
    }
}
