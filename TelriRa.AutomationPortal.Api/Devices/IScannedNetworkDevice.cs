namespace TelriRa.AutomationPortal.Api.Devices
{
    /// <summary>
    /// A device found on the network by an <see cref="IScanNetworkProvider"/>.
    /// </summary>
    public interface IScannedNetworkDevice
    {
        string HardwareType { get; }

        string Description { get; }

        string IpAddress { get; }

        string MacAddress { get; }

        string ImageSource { get; }

        /// <summary>
        /// The only member callers can set; every other member is read-only through this interface.
        /// </summary>
        int Age { get; set; }

        bool SupportsVnc { get; }

        string VendorName { get; }
    }
}
