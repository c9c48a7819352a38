/*
 * Wraps the user changes under the JSON key "user" to form the update request body.
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    public class UserUpdateRequest
    {
        public UserUpdateRequest()
        {
        }

        public UserUpdateRequest(UserUpdateDto user = default(UserUpdateDto))
        {
            User = user;
        }

        [JsonProperty(PropertyName = "user")]
        public UserUpdateDto User { get; set; }
    }
}
