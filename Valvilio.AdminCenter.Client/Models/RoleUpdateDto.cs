/*
 * Lists the role fields sent on update: name, color and permission numbers. Id, timestamps and the
 * system-role flag from RoleDto are not part of it.
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public class RoleUpdateDto
    {
        public RoleUpdateDto()
        {
        }

        public RoleUpdateDto(string name = default(string), string color = default(string), IList<int?> permissions = default(IList<int?>))
        {
            Name = name;
            Color = color;
            Permissions = permissions;
        }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "color")]
        public string Color { get; set; }

        /// <summary>
        /// The type matches RoleDto.Permissions, so a list read from a role can be assigned here
        /// directly.
        /// </summary>
        [JsonProperty(PropertyName = "permissions")]
        public IList<int?> Permissions { get; set; }
    }
}
