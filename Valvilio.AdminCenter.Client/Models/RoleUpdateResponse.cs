/*
 * Holds the role as returned after an update, under the JSON key "role".
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    public class RoleUpdateResponse
    {
        public RoleUpdateResponse()
        {
        }

        public RoleUpdateResponse(RoleDto role = default(RoleDto))
        {
            Role = role;
        }

        [JsonProperty(PropertyName = "role")]
        public RoleDto Role { get; set; }

        /// <summary>
        /// Forwards validation to the returned role only when one is present.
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
