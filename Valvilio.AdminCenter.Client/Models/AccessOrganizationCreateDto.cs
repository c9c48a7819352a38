/*
 * Holds the organization, user and role Guids sent to create an organization access entry,
 * serialized by Newtonsoft.Json as "organization", "user" and "role".
 */
using Newtonsoft.Json;
using System;

namespace Valvilio.AdminCenter.Client.Models
{
    public class AccessOrganizationCreateDto
    {
        public AccessOrganizationCreateDto()
        {
        }

        public AccessOrganizationCreateDto(Guid organization, Guid user, Guid role)
        {
            Organization = organization;
            User = user;
            Role = role;
        }

        [JsonProperty(PropertyName = "organization")]
        public Guid Organization { get; set; }

        [JsonProperty(PropertyName = "user")]
        public Guid User { get; set; }

        [JsonProperty(PropertyName = "role")]
        public Guid Role { get; set; }

        /// <summary>
        /// Performs no checks; AccessOrganizationCreateRequest.Validate calls it, so rules placed
        /// here run with request validation.
        /// </summary>
        public virtual void Validate() { }
    }
}
