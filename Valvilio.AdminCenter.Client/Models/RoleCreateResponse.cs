/*
 * Holds the created role as returned under the JSON key "role".
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    public class RoleCreateResponse
    {
        public RoleCreateResponse()
        {
        }

        public RoleCreateResponse(RoleDto role = default(RoleDto))
        {
            Role = role;
        }

        [JsonProperty(PropertyName = "role")]
        public RoleDto Role { get; set; }

        /// <summary>
        /// Forwards to RoleDto.Validate, whose body is empty, and does nothing when Role is null.
        /// </summary>
        public virtual void Validate()
        {
            if (Role != null)
            {
                Role.Validate();
            }
        }
    }
}
