/*
 * Holds one scanned device as an IScannedNetworkDevice. Hardware type, IP address and vendor name
 * are set at construction, and the plugin icon is used as its image.
 */
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
  public class CoDeSysScannedNetworkDevice : IScannedNetworkDevice
  {
    public CoDeSysScannedNetworkDevice(string hardwareType, string ipAddress, string vendorName)
    {
      HardwareType = hardwareType;
      IpAddress = ipAddress;
      VendorName = vendorName;
      ImageSource = CoDeSysDeviceTypePlugin.Brand.PluginImages.CoDeSys_Icon_Image;
    }

    #region IScannedNetworkDevice Members

    public string HardwareType { get; private set; }

    /// <summary>
    /// Description and MacAddress are never assigned here, so they stay null.
    /// </summary>
    public string Description { get; private set; }

    public string IpAddress { get; private set; }

    public string MacAddress { get; private set; }

    public string ImageSource { get; private set; }

    /// <summary>
    /// Age is the only property callers can set.
    /// </summary>
    public int Age { get; set; }

    public bool SupportsVnc => false;

    public string VendorName { get; private set; }

    #endregion IScannedNetworkDevice Members
  }
}
