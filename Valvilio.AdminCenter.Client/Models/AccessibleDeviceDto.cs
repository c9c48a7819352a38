/*
 * Describes a device the caller can reach: a Guid id plus name, thing id and description strings,
 * each bound to a camelCase JSON name.
 */
using Newtonsoft.Json;
using System;

namespace Valvilio.AdminCenter.Client.Models
{
    public class AccessibleDeviceDto
    {
        public AccessibleDeviceDto()
        {
        }

        /// <summary>
        /// Only the id is required; the string arguments default to null and are stored exactly as
        /// given.
        /// </summary>
        public AccessibleDeviceDto(Guid id, string name = default, string thingId = default, string description = default)
        {
            Id = id;
            Name = name;
            ThingId = thingId;
            Description = description;
        }

        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "thingId")]
        public string ThingId { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Performs no checks on any field, so null or empty strings are accepted.
        /// </summary>
        public virtual void Validate() { }
    }
}
