/*
 * Describes a stored organization access entry: an integer id with organization, user and role
 * Guids, each mapped to a camelCase JSON name by Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System;

namespace Valvilio.AdminCenter.Client.Models
{
    public class AccessOrganizationDto
    {
        public AccessOrganizationDto()
        {
        }

        /// <summary>
        /// Assigns all four values; the parameterless constructor lets the serializer build an
        /// instance and fill properties one by one.
        /// </summary>
        public AccessOrganizationDto(int id, Guid organization, Guid user, Guid role)
        {
            Id = id;
            Organization = organization;
            User = user;
            Role = role;
        }

        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "organization")]
        public Guid Organization { get; set; }

        [JsonProperty(PropertyName = "user")]
        public Guid User { get; set; }

        [JsonProperty(PropertyName = "role")]
        public Guid Role { get; set; }

        /// <summary>
        /// No checks; called from AccessOrganizationCreateResponse.Validate.
        /// </summary>
        public virtual void Validate() { }
    }
}
