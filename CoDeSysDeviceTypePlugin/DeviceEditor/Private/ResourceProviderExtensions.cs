namespace TelriRa.CoDeSysDeviceTypePlugin.DeviceEditor.Private
{
    /// <summary>
    /// The pack URIs of this plug-in's device-editor views (resource dictionaries in DeviceEditor/View, named after a class).
    /// </summary>
    internal static class ResourceProviderExtensions
    {
        public static string ToPackUri<T>() =>
            $"pack://application:,,,/{typeof(T).Assembly.GetName().Name};component/DeviceEditor/View/{typeof(T).Name}.xaml";
    }

    /// <summary>
    /// Names the view of the device-editor files part (DeviceEditor/View/CoDeSysDeviceEditorFilesPartView.xaml).
    /// </summary>
    internal sealed class CoDeSysDeviceEditorFilesPartView
    {
    }
}
