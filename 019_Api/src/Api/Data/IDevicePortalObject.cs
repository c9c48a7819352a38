namespace TelriRa.AutomationPortal.Api.Data
{
    /// <summary>
    /// A portal object that stands for a device placed in the project.
    /// </summary>
    public interface IDevicePortalObject : IPortalObject
    {
        string RelativeDataTemplateKey { get; set; }
    }
}
