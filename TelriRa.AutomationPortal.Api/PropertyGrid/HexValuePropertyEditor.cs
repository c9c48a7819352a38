/*
 * Property editor that shows its value through the template keyed "HexValuePropertyTemplate".
 */
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;

namespace TelriRa.AutomationPortal.Api.PropertyGrid
{
    public class HexValuePropertyEditor : PropertyEditor
    {
        private const string HexPropertyTemplate = @"HexValuePropertyTemplate";

        public override object ValueTemplateKey => HexPropertyTemplate;
    }
}
