/*
 * Holds a single fetched role under the JSON key "role".
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    public class RoleGetResponse
    {
        public RoleGetResponse()
        {
        }

        public RoleGetResponse(RoleDto role = default(RoleDto))
        {
            Role = role;
        }

        [JsonProperty(PropertyName = "role")]
        public RoleDto Role { get; set; }

        /// <summary>
        /// Validation passes through to the role and is skipped when none was returned.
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
