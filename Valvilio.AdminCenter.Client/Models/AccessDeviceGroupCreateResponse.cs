/*
 * Reads the created device group access entry from the JSON key "accessDeviceGroup" and delegates
 * validation to it.
 */
using Newtonsoft.Json;

namespace Valvilio.AdminCenter.Client.Models
{
    public class AccessDeviceGroupCreateResponse
    {
        public AccessDeviceGroupCreateResponse()
        {
        }

        public AccessDeviceGroupCreateResponse(AccessDeviceGroupDto accessDeviceGroup = default)
        {
            AccessDeviceGroup = accessDeviceGroup;
        }

        [JsonProperty(PropertyName = "accessDeviceGroup")]
        public AccessDeviceGroupDto AccessDeviceGroup { get; set; }

        public virtual void Validate()
        {
            // If the body lacks "accessDeviceGroup", the property is null and nothing is
            // validated.
            AccessDeviceGroup?.Validate();
        }
    }
}
