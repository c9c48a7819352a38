using System;
using System.Linq;

namespace TelriRa.AutomationPortal.Packages.Models
{
    /// <summary>
    /// Contains unique information for a device
    /// </summary>
    internal sealed class DeviceUniqueName {
        #region Private members

        private readonly string macAddress;
        private readonly string ipAddress;

        #endregion

        /// <summary>
        /// creates an instance of <see cref="DeviceUniqueName"/> class.
        /// </summary>
        /// <param name="macAddress">MAC address for the device</param>
        /// <param name="ipAddress">IP address for the device</param>
        public DeviceUniqueName(string macAddress, string ipAddress) {
            // The MAC address is required because it always feeds the hash. The IP may be null or
            // empty.
            if (string.IsNullOrWhiteSpace(macAddress)) {
                throw new ArgumentException("DeviceUniqueName requires a non-empty MAC address.");
            }
            this.macAddress = macAddress;
            this.ipAddress = ipAddress;
        }

        #region Overrides from object
        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        public override bool Equals(object obj) {
            // Check for null values and compare run-time types.
            if (obj == null || !(obj is DeviceUniqueName)) {
                return false;
            }
            DeviceUniqueName other = (DeviceUniqueName)obj;
            // Both fields are compared ignoring case. A null IP equals only another null IP.
            return (string.Equals(macAddress, other.macAddress, StringComparison.InvariantCultureIgnoreCase) &&
                   string.Equals(ipAddress, other.ipAddress, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        public override int GetHashCode() {
            unchecked // Overflow is fine, just wrap
            {
                // For example, this starts at 17 * 23 = 391, and the MAC hash is added to that.
                int hash = 17;
                hash = hash * 23 + StringComparer.InvariantCultureIgnoreCase.GetHashCode(macAddress);
                // Null and empty IPs hash alike. That is fine because Equals is stricter than the
                // hash.
                if (!string.IsNullOrEmpty(ipAddress)) {
                    hash = hash * 23 + StringComparer.InvariantCultureIgnoreCase.GetHashCode(ipAddress);
                }
                return hash;
            }
        }
        #endregion
    }
}
