using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;

namespace TelriRa.AutomationPortal.Api.PropertyGrid
{
    /// <summary>
    /// Property editor for opening a file
    /// </summary>
    public class FileBrowserPropertyEditor : PropertyEditor
    {
        /// <summary>
        /// Gets the key of the template used to display the value of the editor.
        /// </summary>
        public override object ValueTemplateKey => "FileBrowserPropertyTemplate";
    }
}
