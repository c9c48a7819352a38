namespace TelriRa.AutomationPortal.Api.PackageEditor.PropertyEditors
{
    // Editor kinds named by [DevicePropertyEditor(typeof(...))] on Device; nothing reads them yet.
    public class StringPropertyEditor
    {
    }

    /// <summary>
    /// A marker type only, with no members.
    /// </summary>
    public class ImagePropertyEditor
    {
    }

    public class PathPropertyEditor
    {
    }
}
