/*
 * Wraps one device access creation payload under the JSON key "accessDevice" and forwards
 * validation to it.
 */
using Newtonsoft.Json;

namespace Valvilio.AdminCenter.Client.Models
{
    public class AccessDeviceCreateRequest
    {
        public AccessDeviceCreateRequest()
        {
        }

        public AccessDeviceCreateRequest(AccessDeviceCreateDto accessDevice = default)
        {
            AccessDevice = accessDevice;
        }

        [JsonProperty(PropertyName = "accessDevice")]
        public AccessDeviceCreateDto AccessDevice { get; set; }

        public virtual void Validate()
        {
            // The null-conditional call skips a missing payload, so a request with nothing set
            // still passes validation.
            AccessDevice?.Validate();
        }
    }
}
