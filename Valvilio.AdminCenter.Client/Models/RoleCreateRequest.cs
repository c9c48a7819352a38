/*
 * Wraps a role creation payload under the JSON key "role" to form the request body.
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    public class RoleCreateRequest
    {
        public RoleCreateRequest()
        {
        }

        public RoleCreateRequest(RoleCreateDto role = default(RoleCreateDto))
        {
            Role = role;
        }

        [JsonProperty(PropertyName = "role")]
        public RoleCreateDto Role { get; set; }

        /// <summary>
        /// Validation is delegated to the wrapped role and skipped when it is null, so an empty
        /// request passes.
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
