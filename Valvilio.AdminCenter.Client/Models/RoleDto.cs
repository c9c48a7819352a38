/*
 * Describes a role as read from the service: id, name, color, created and updated timestamps, a
 * system-role flag and a list of permission numbers, each mapped to a camelCase JSON key.
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class RoleDto
    {
        public RoleDto()
        {
        }

        /// <summary>
        /// Value-type fields are required parameters while the reference-type ones default to null,
        /// so a role built only from id, dates and flag has no name, color or permissions.
        /// </summary>
        public RoleDto(Guid id, System.DateTimeOffset created, System.DateTimeOffset updated, bool isSystemRole, string name = default(string), string color = default(string), IList<int?> permissions = default(IList<int?>))
        {
            Id = id;
            Name = name;
            Created = created;
            Updated = updated;
            Color = color;
            IsSystemRole = isSystemRole;
            Permissions = permissions;
        }

        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "created")]
        public System.DateTimeOffset Created { get; set; }

        [JsonProperty(PropertyName = "updated")]
        public System.DateTimeOffset Updated { get; set; }

        [JsonProperty(PropertyName = "color")]
        public string Color { get; set; }

        [JsonProperty(PropertyName = "isSystemRole")]
        public bool IsSystemRole { get; set; }

        /// <summary>
        /// Entries are nullable ints, so a JSON null inside the array deserializes as a null
        /// element instead of failing.
        /// </summary>
        [JsonProperty(PropertyName = "permissions")]
        public IList<int?> Permissions { get; set; }

        /// <summary>
        /// Validate checks nothing; the wrapping responses call it so a nested role is validated
        /// through one call.
        /// </summary>
        public virtual void Validate()
        {
        }
    }
}
