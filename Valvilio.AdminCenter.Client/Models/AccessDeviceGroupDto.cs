/*
 * Describes a stored device group access entry: an integer id plus device group, user and role
 * Guids, each bound to a camelCase JSON name so Newtonsoft.Json maps it both ways.
 */
using Newtonsoft.Json;
using System;

namespace Valvilio.AdminCenter.Client.Models
{
    public class AccessDeviceGroupDto
    {
        public AccessDeviceGroupDto()
        {
        }

        /// <summary>
        /// Sets all four properties; the parameterless constructor is the one the serializer uses
        /// when reading JSON.
        /// </summary>
        public AccessDeviceGroupDto(int id, Guid deviceGroup, Guid user, Guid role)
        {
            Id = id;
            DeviceGroup = deviceGroup;
            User = user;
            Role = role;
        }

        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "deviceGroup")]
        public Guid DeviceGroup { get; set; }

        [JsonProperty(PropertyName = "user")]
        public Guid User { get; set; }

        [JsonProperty(PropertyName = "role")]
        public Guid Role { get; set; }

        /// <summary>
        /// No checks; reached through AccessDeviceGroupCreateResponse.Validate.
        /// </summary>
        public virtual void Validate() { }
    }
}
