using TelriRa.AutomationPortal.Api.Data;
using System;
using System.Linq;

namespace TelriRa.ValriTec.WarpPlugin.Extensions
{
    /// <summary>Portal object extension</summary>
    public static class PortalObjectExtensions
    {
        /// <summary>Gets the cloud enabled region text.</summary>
        /// <value>The cloud enabled region text.</value>
        public static string CloudEnabledRegionText => "cloud";

        /// <summary>Determines whether the specified portal object is cloud enabled.</summary>
        /// <param name="portalObject">The portal object.</param>
        /// <returns><c>true</c> if the specified portal object is cloud enabled; otherwise, <c>false</c>.</returns>
        public static bool IsCloudEnabled(this IPortalObject portalObject)
        {
            // A null portal object throws, unlike a null device.
            if (portalObject == null)
            {
                throw new ArgumentNullException(nameof(portalObject));
            }

            var device = portalObject.Device;

            if (device == null)
            {
                // A missing device means not cloud enabled rather than an error.
                return false;
            }

            // Any single region equal to "cloud" is enough, compared case-insensitively and
            // culture-invariantly, so "Cloud" or "CLOUD" also match.
            return device.Regions.Any(p => p.Equals(CloudEnabledRegionText, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
