/*
 * Holds the device group, user and role Guids sent to create a device group access entry,
 * serialized as "deviceGroup", "user" and "role".
 */
using Newtonsoft.Json;
using System;

namespace Valvilio.AdminCenter.Client.Models
{
    public class AccessDeviceGroupCreateDto
    {
        public AccessDeviceGroupCreateDto()
        {
        }

        public AccessDeviceGroupCreateDto(Guid deviceGroup, Guid user, Guid role)
        {
            DeviceGroup = deviceGroup;
            User = user;
            Role = role;
        }

        [JsonProperty(PropertyName = "deviceGroup")]
        public Guid DeviceGroup { get; set; }

        [JsonProperty(PropertyName = "user")]
        public Guid User { get; set; }

        [JsonProperty(PropertyName = "role")]
        public Guid Role { get; set; }

        /// <summary>
        /// Performs no checks; AccessDeviceGroupCreateRequest.Validate calls it, so rules added
        /// here apply to the whole request.
        /// </summary>
        public virtual void Validate() { }
    }
}
