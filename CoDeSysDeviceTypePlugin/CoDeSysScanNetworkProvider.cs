/*
 * Collects network devices that the plugin service reports during a scan, keeps only those with
 * one fixed vendor name, and passes additions and completion on through the base class events.
 * Start subscribes to the service events before scanning. Stop only unsubscribes, so devices
 * reported after it are not collected.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CoDeSysDeviceTypePlugin.Api;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
  [Export(typeof(IScanNetworkProvider))]
  internal class CoDeSysScanNetworkProvider : ScanNetworkProviderBase
  {
    private readonly IPluginService _pluginService;
    private readonly ICoDeSysStartable _startable;


    [ImportingConstructor]
    public CoDeSysScanNetworkProvider(IPluginService pluginService, ICoDeSysStartable startable)
    {
      _pluginService = pluginService;
      _startable = startable;
    }


    public override void Start()
    {
      _pluginService.ScanNetworkDeviceDetected += DeviceDetected;
      _pluginService.ScanNetworkCompleted += ScanCompleted;
      DoScan();
    }

    private void ScanCompleted(object sender, EventArgs e)
    {
      FireScanCompleted();
    }

    public override void Stop()
    {
      _pluginService.ScanNetworkDeviceDetected -= DeviceDetected;
      _pluginService.ScanNetworkCompleted -= ScanCompleted;
    }

    public override void DoScan()
    {
      // Clearing before each scan keeps results from an earlier run out of the list.
      Devices.Clear();
      // Only a running CODESYS scans; the channel stays open for the scan's callbacks.
      _pluginService.GetPluginCommunicationChannel(_startable, 0, true)?.Service.ScanNetwork();
    }

    private void DeviceDetected(object sender, ScannedNetworkDeviceEventArgs e)
    {
      // A device is dropped without any event unless its vendor name equals this literal exactly,
      // case included.
      if (e.ScannedNetworkDevice.VendorName != "3S-Smart Software Solutions GmbH") return;
      Devices.Add(e.ScannedNetworkDevice);
      FireDeviceAdded(e.ScannedNetworkDevice);
    }
  }
}
