/*
 * Declares a lookup of the latest known version for a device id.
 */
using System;

namespace TelriRa.AutomationPortal.Packages
{
    internal interface IDeviceInformationService
    {
        Version GetLatestDeviceVersion(string deviceId);
    }
}
