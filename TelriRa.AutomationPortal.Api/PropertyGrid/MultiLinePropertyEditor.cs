using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;

namespace TelriRa.AutomationPortal.Api.PropertyGrid
{
    /// <summary>
    /// Property editor with a multi line textbox
    /// </summary>
    public class MultiLinePropertyEditor : PropertyEditor
    {
        /// <summary>
        /// Gets the key of the template used to display the value of the editor.
        /// </summary>
        public override object ValueTemplateKey => "MultiLinePropertyTemplate";
    }
}
