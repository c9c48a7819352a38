/*
 * Finds which loaded device matches a version and vendor name given as text arguments, for the
 * portal's import step. Devices that are not ICoDeSysDevice are skipped. For each remaining
 * device, the path of its first device description file goes to the description file service, and
 * that service's version and vendor values are compared with the arguments. The first match is
 * returned, or null when none matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Import;
using TelriRa.CoDeSysDeviceTypePlugin.Api;

namespace TelriRa.CoDeSysDeviceTypePlugin.Import
{
    [Export(typeof(IDeviceLocalizer))]
    class CoDeSysDeviceLocalizer : IDeviceLocalizer
    {
        readonly ICoDeSysDevDescFileService _codesysDevDescService;

        [ImportingConstructor]
        public CoDeSysDeviceLocalizer(ICoDeSysDevDescFileService codesysDevDescService)
        {
            _codesysDevDescService = codesysDevDescService;
        }

        public Type SupportedType => typeof(CoDeSysControllerDevice);

        public IDevice GetDevice(IEnumerable<AutomationPortal.Api.Devices.IDevice> devices, string[] args)
        {
            if (devices is null)
            {
                throw new ArgumentNullException(nameof(IEnumerable<AutomationPortal.Api.Devices.IDevice>));
            }

            if (args is null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            foreach (var device in devices)
            {
                if (device is not ICoDeSysDevice codeSysDevice)
                {
                    continue;
                }
                // First() throws if a device has no description files; devices whose file the
                // service cannot read are skipped, not treated as errors.
                if (!_codesysDevDescService.GetDeviceInfo(codeSysDevice.AbsoluteDevDescFiles.First().Path, out var version, out var vendorName, out var productName))
                {
                    continue;
                }

                // args must hold at least two entries, version text first and vendor name second;
                // a shorter array throws IndexOutOfRangeException once a device's info is read.
                // Both comparisons are exact and case-sensitive.
                if ((version.ToString() == args[0]) && (vendorName == args[1]))
                {
                    return device;
                }
            }
            return null;
        }
    }
}
