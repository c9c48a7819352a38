/*
 * Carries the roles returned under the JSON key "roles"; Roles stays null when the key is absent.
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public class RoleGetListResponse
    {
        public RoleGetListResponse()
        {
        }

        public RoleGetListResponse(IList<RoleDto> roles = default(IList<RoleDto>))
        {
            Roles = roles;
        }

        [JsonProperty(PropertyName = "roles")]
        public IList<RoleDto> Roles { get; set; }
    }
}
