/*
 * Resolves file system locations for device resources. The root resource path is worked out once,
 * on first use: the WarpDevicesFolder setting if it is set, otherwise a Devices folder under
 * common application data and the brand's company and product names. A set but missing folder
 * raises an error box but is still used. GetAbsoluteResourcePath makes a device's relative
 * resource path absolute, either by stripping an "APP:" prefix or by joining it to the folder of
 * the device's own file.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using TelriRa.AutomationPortal.ApplicationSettings.Services;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.Brand;
using TelriRa.CommonSystemServices.IO;
using Cinch;

namespace TelriRa.AutomationPortal.Devices.Private
{
    [Export(typeof(IDeviceResourceService))]
    internal class DeviceResourceService : IDeviceResourceService
    {
        /// <summary>
        /// A resource path starting with this prefix is used as given once the prefix is removed,
        /// and is not resolved against the device file's folder.
        /// </summary>
        private const string DeviceAppDataPathIndicator = "APP:";

        private readonly IMessageBoxService _messageBoxService;
        private readonly IApplicationSettingsService _applicationSettingsService;
        private readonly IDirectoryService _directoryService;
        /// <summary>
        /// Lazy means the settings read and any error box happen only on the first ResourcePath
        /// access, and later reads reuse that result.
        /// </summary>
        private readonly Lazy<string> _deviceResourcePathOverride;

        [ImportingConstructor]
        public DeviceResourceService(
            IMessageBoxService messageBoxService,
            IApplicationSettingsService applicationSettingsService,
            IDirectoryService directoryService)
        {
            _messageBoxService = messageBoxService;
            _applicationSettingsService = applicationSettingsService;
            _directoryService = directoryService;
            _deviceResourcePathOverride = new Lazy<string>(
                () =>
                {
                    var overridePath = _applicationSettingsService.WarpDevicesFolder;
                    if (string.IsNullOrEmpty(overridePath))
                        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                            ApplicationBrandTexts.Company, ApplicationBrandTexts.ProductName, "Devices");

                    // A missing folder only shows the error, and the path is still returned and
                    // cached.
                    if (!_directoryService.Exists(overridePath))
                        _messageBoxService.ShowError(
                            "You have specified the path for device resources to be found at '" +
                            overridePath + "'. However, this path does not exist." + Environment.NewLine +
                            "Please check the corresponding application setting.");

                    return overridePath;
                });
        }

        public string ResourcePath => _deviceResourcePathOverride.Value;

        /// <summary>
        /// Unlike ResourcePath, this is recomputed on every access from the user's Personal folder.
        /// </summary>
        public string CustomDevicesResourcePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Devices");

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
            MessageId = "0")]
        public string GetAbsoluteResourcePath(string relativeResourcePath, IDevice device)
        {
            // Null or empty input returns an empty string without touching the device.
            if (string.IsNullOrEmpty(relativeResourcePath)) return string.Empty;

            // Replace removes every occurrence of the prefix, not only the leading one; for
            // example "APP:C:\x" becomes "C:\x".
            if (relativeResourcePath.StartsWith(DeviceAppDataPathIndicator))
                return relativeResourcePath.Replace(DeviceAppDataPathIndicator, "");

            var relativeResourcePathParent =
                Path.GetDirectoryName(device.DeviceFilePath) ?? string.Empty;
            // With device file "D:\Dev\a.xml" and "img\b.png", this yields "D:\Dev\img\b.png". An
            // embedded "APP:\" becomes "\", and a rooted second part makes Path.Combine ignore the
            // device folder.
            return Path.Combine(relativeResourcePathParent,
                relativeResourcePath.Replace(DeviceAppDataPathIndicator + @"\", @"\"));
        }
    }
}
