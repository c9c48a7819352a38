namespace TelriRa.AutomationPortal.Api.Devices
{
    /// <summary>
    /// A device that names the hardware it runs on.
    /// </summary>
    public interface IHardwareDevice
    {
        /// <summary>
        /// The identifier of the hardware this device runs on.
        /// </summary>
        string HardwareId { get; }
    }
}
