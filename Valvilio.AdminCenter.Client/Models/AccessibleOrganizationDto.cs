/*
 * Describes an organization the caller can reach: a Guid id, name and fingerprint strings, and a
 * list of cloud tag Guids, each under a camelCase JSON name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class AccessibleOrganizationDto
    {
        public AccessibleOrganizationDto()
        {
        }

        /// <summary>
        /// Only the id is required; the list is stored by reference, so later changes to the passed
        /// list show through CloudTags.
        /// </summary>
        public AccessibleOrganizationDto(Guid id, string name = default, string fingerprint = default, IList<Guid?> cloudTags = default)
        {
            Id = id;
            Name = name;
            Fingerprint = fingerprint;
            CloudTags = cloudTags;
        }

        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "fingerprint")]
        public string Fingerprint { get; set; }

        /// <summary>
        /// Elements are nullable Guids, so a null inside the JSON array is kept as null; the list
        /// itself may also be null.
        /// </summary>
        [JsonProperty(PropertyName = "cloudTags")]
        public IList<Guid?> CloudTags { get; set; }

        public virtual void Validate() { }
    }
}
