/*
 * Wraps the role changes under the JSON key "role" to form the update request body.
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    public class RoleUpdateRequest
    {
        public RoleUpdateRequest()
        {
        }

        public RoleUpdateRequest(RoleUpdateDto role = default(RoleUpdateDto))
        {
            Role = role;
        }

        [JsonProperty(PropertyName = "role")]
        public RoleUpdateDto Role { get; set; }
    }
}
