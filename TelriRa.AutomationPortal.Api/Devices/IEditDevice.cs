/*
 * Redeclares the device's texts and template paths with setters, using new, so editor code can
 * change them while code holding an IDevice sees only getters.
 */
namespace TelriRa.AutomationPortal.Api.Devices
{
    /// <summary>
    /// A device as the device editor changes it.
    /// </summary>
    public interface IEditDevice : IDevice
    {
        new string Name { get; set; }

        new string Title { get; set; }

        new string Version { get; set; }

        new string Description { get; set; }

        new string RelativeImageUri { get; set; }

        new string RelativeDataTemplateUri { get; set; }

        new string AbsoluteDataTemplateUri { get; set; }

        new string RelativeDataTemplateKey { get; set; }
    }
}
