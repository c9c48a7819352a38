/*
 * Describes a device group the caller can reach: a Guid id, an optional default flag, and name,
 * description and location strings, each bound to a camelCase JSON name by Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System;

namespace Valvilio.AdminCenter.Client.Models
{
    public class AccessibleDeviceGroupDto
    {
        public AccessibleDeviceGroupDto()
        {
        }

        /// <summary>
        /// Only the id is required; the flag and the strings default to null when omitted.
        /// </summary>
        public AccessibleDeviceGroupDto(Guid id, bool? isDefault = default, string name = default, string description = default, string location = default)
        {
            Id = id;
            IsDefault = isDefault;
            Name = name;
            Description = description;
            Location = location;
        }

        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Nullable, so it carries three states: true, false, or null when "isDefault" is absent
        /// from the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "isDefault")]
        public bool? IsDefault { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "location")]
        public string Location { get; set; }

        /// <summary>
        /// No checks on any field.
        /// </summary>
        public virtual void Validate() { }
    }
}
