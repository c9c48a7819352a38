/*
 * Describes a stored device access entry: the same device, user and role Guids as the create
 * payload, plus an integer id, each mapped to a camelCase JSON name by Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System;

namespace Valvilio.AdminCenter.Client.Models
{
    public class AccessDeviceDto
    {
        public AccessDeviceDto()
        {
        }

        /// <summary>
        /// Assigns all four values; the parameterless constructor lets the serializer build an
        /// instance and then fill each property.
        /// </summary>
        public AccessDeviceDto(int id, Guid device, Guid user, Guid role)
        {
            Id = id;
            Device = device;
            User = user;
            Role = role;
        }

        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "device")]
        public Guid Device { get; set; }

        [JsonProperty(PropertyName = "user")]
        public Guid User { get; set; }

        [JsonProperty(PropertyName = "role")]
        public Guid Role { get; set; }

        /// <summary>
        /// Checks nothing; AccessDeviceCreateResponse.Validate reaches it.
        /// </summary>
        public virtual void Validate() { }
    }
}
