/*
 * Wraps one device group access creation payload under the JSON key "accessDeviceGroup" and
 * delegates validation to it.
 */
using Newtonsoft.Json;

namespace Valvilio.AdminCenter.Client.Models
{
    public class AccessDeviceGroupCreateRequest
    {
        public AccessDeviceGroupCreateRequest()
        {
        }

        public AccessDeviceGroupCreateRequest(AccessDeviceGroupCreateDto accessDeviceGroup = default)
        {
            AccessDeviceGroup = accessDeviceGroup;
        }

        [JsonProperty(PropertyName = "accessDeviceGroup")]
        public AccessDeviceGroupCreateDto AccessDeviceGroup { get; set; }

        public virtual void Validate()
        {
            // Null-conditional call: with no payload set, validation ends without error.
            AccessDeviceGroup?.Validate();
        }
    }
}
