/*
 * Describes a device to create: name, thing id and description are optional strings, while
 * ParentDeviceGroup is a non-nullable Guid naming the device group it belongs to.
 */
using Newtonsoft.Json;
using System;

namespace Valvilio.AdminCenter.Client.Models
{
    public class DeviceCreateDto
    {
        public DeviceCreateDto()
        {
        }

        /// <summary>
        /// ParentDeviceGroup is the only required argument, yet it is assigned last; positional
        /// callers must follow the signature order.
        /// </summary>
        public DeviceCreateDto(Guid parentDeviceGroup, string name = null, string thingId = null, string description = null)
        {
            Name = name;
            ThingId = thingId;
            Description = description;
            ParentDeviceGroup = parentDeviceGroup;
        }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "thingId")]
        public string ThingId { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "parentDeviceGroup")]
        public Guid ParentDeviceGroup { get; set; }

        public virtual void Validate()
        {
        }
    }
}
