/*
 * Finds the newest known version of a device by scanning the device ids listed in the portal
 * packages and asking the device service for each one. On the first call to
 * GetLatestDeviceVersion, LoadDevices fills a dictionary keyed by device name. Each entry holds
 * the highest version found for that name. StripVersionInformation turns a name into a package
 * parent id, and that id forms part of each key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.Packages
{
    [Export(typeof(IDeviceInformationService))]
    internal class DeviceInformationService : IDeviceInformationService
    {
        #region Fields

        /// <summary>
        /// This stays null until the first lookup fills it. It is never rebuilt after that, so
        /// packages or devices added later are not seen.
        /// </summary>
        private Dictionary<Models.DeviceUniqueName, Version> deviceVersionDictionary;

        private readonly IPackageService packageService;

        private readonly IDeviceService deviceService;
        private readonly Api.Logging.ILoggerFacade logger;

        #endregion

        #region Constructor

        [ImportingConstructor]
        public DeviceInformationService(IDeviceService deviceService, IPackageService packageService,
            Api.Logging.ILoggerFacade logger)
        {
            this.packageService = packageService;
            this.deviceService = deviceService;
            this.logger = logger;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Walks every device id of every package that lists any, fetching each device with the
        /// flag set to true. For each key it keeps the highest version seen.
        /// </summary>
        private void LoadDevices()
        {
            deviceVersionDictionary = new Dictionary<Models.DeviceUniqueName, Version>();

            foreach (var pimParent in packageService.PortalPackages.Where(p => p.DeviceIds != null && p.DeviceIds.Any()))
            {
                foreach (var deviceId in pimParent.DeviceIds)
                {
                    IDevice nextDevice;
                    try
                    {
                        nextDevice = deviceService.Get(deviceId, true);
                    }
                    catch (Exception ex)
                    {
                        // A device that fails to load is logged and skipped, so one bad id does
                        // not stop the rest.
                        logger.Error(@"Failed to get device " + deviceId, ex, @"Packages", @"PackageManagement");
                        continue;
                    }

                    if (nextDevice == null)
                    {
                        continue;
                    }

                    var nextVersion = new Version(nextDevice.Version);
                    var devName = new Models.DeviceUniqueName(nextDevice.Name, StripVersionInformation(nextDevice.Name));
                    // Keeps the maximum. With 2.16 stored, a later 2.305 replaces it, because
                    // Version compares component by component. An equal or lower version is
                    // skipped.
                    if (deviceVersionDictionary.ContainsKey(devName))
                    {
                        if (deviceVersionDictionary[devName] >= nextVersion)
                        {
                            continue;
                        }

                        deviceVersionDictionary[devName] = nextVersion;
                        continue;
                    }

                    deviceVersionDictionary.Add(devName, nextVersion);
                }
            }
        }

        public Version GetLatestDeviceVersion(string deviceId)
        {
            if (deviceVersionDictionary == null)
            {
                LoadDevices();
            }

            var strippedId = StripVersionInformation(deviceId);

            // The key is built from the same two parts as the keys in LoadDevices. The method
            // returns null when no entry matches.
            var devName = new Models.DeviceUniqueName(deviceId, strippedId);

            if (deviceVersionDictionary.TryGetValue(devName, out var currentVersion))
            {
                return currentVersion;
            }

            return null;
        }

        private string StripVersionInformation(string inputText)
        {
            //Wiesel version string vary depending how the device has been identified. 
            //The following format appears to be most frequent
            //WIESEL-I40X[V002.016]                             
            //Other variants seen
            //WIESEL-170X[V002.305][V002.xyz] 

            const char openBracket = '[';

            const char escOpen = '(';

            var stringProcessed = inputText.Replace(openBracket, escOpen);

            // Escaping makes characters such as brackets match literally. IsMatch is unanchored,
            // so a device id matches when it contains the input anywhere.
            var pattern = Regex.Escape(inputText) + @".*";

            var rgx = new Regex(pattern);
            // Returns the PimParentId that sorts first in descending order among packages with a
            // matching device id, or an empty string when none match.
            var match = packageService.PortalPackages.Where(p => p.DeviceIds != null && p.DeviceIds.Any(rgx.IsMatch))
                .Select(p => p.PimParentId)
                .OrderByDescending(p => p)
                .FirstOrDefault() ?? string.Empty;

            return match;
        }

        #endregion
    }
}
