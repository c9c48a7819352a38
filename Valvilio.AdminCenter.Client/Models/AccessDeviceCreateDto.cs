/*
 * Holds the three Guid identifiers sent to create a device access entry, serialized by
 * Newtonsoft.Json under the camelCase names "device", "user" and "role".
 */
using Newtonsoft.Json;
using System;

namespace Valvilio.AdminCenter.Client.Models
{
    public class AccessDeviceCreateDto
    {
        public AccessDeviceCreateDto()
        {
        }

        public AccessDeviceCreateDto(Guid device, Guid user, Guid role)
        {
            Device = device;
            User = user;
            Role = role;
        }

        [JsonProperty(PropertyName = "device")]
        public Guid Device { get; set; }

        [JsonProperty(PropertyName = "user")]
        public Guid User { get; set; }

        [JsonProperty(PropertyName = "role")]
        public Guid Role { get; set; }

        /// <summary>
        /// Performs no checks; AccessDeviceCreateRequest.Validate calls it, so any rule added here
        /// runs during request validation.
        /// </summary>
        public virtual void Validate() { }
    }
}
