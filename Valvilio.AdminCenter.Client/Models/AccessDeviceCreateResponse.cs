/*
 * Receives the created device access entry from the JSON key "accessDevice" and passes validation
 * down to that entry.
 */
using Newtonsoft.Json;

namespace Valvilio.AdminCenter.Client.Models
{
    public class AccessDeviceCreateResponse
    {
        public AccessDeviceCreateResponse()
        {
        }

        public AccessDeviceCreateResponse(AccessDeviceDto accessDevice = default)
        {
            AccessDevice = accessDevice;
        }

        [JsonProperty(PropertyName = "accessDevice")]
        public AccessDeviceDto AccessDevice { get; set; }

        public virtual void Validate()
        {
            // When the response body omits "accessDevice", the property stays null and this call
            // does nothing.
            AccessDevice?.Validate();
        }
    }
}
