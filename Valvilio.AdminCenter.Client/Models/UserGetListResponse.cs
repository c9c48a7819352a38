/*
 * Carries the users returned under the JSON key "users"; Users stays null when the key is missing.
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public class UserGetListResponse
    {
        public UserGetListResponse()
        {
        }

        public UserGetListResponse(IList<UserDto> users = default(IList<UserDto>))
        {
            Users = users;
        }

        [JsonProperty(PropertyName = "users")]
        public IList<UserDto> Users { get; set; }
    }
}
