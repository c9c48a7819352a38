/*
 * Holds one fetched user under the JSON key "user".
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    public class UserGetResponse
    {
        public UserGetResponse()
        {
        }

        public UserGetResponse(UserDto user = default(UserDto))
        {
            User = user;
        }

        [JsonProperty(PropertyName = "user")]
        public UserDto User { get; set; }

        /// <summary>
        /// Passes validation to the user, which checks its access lists, and skips it when no user
        /// came back.
        /// </summary>
        public virtual void Validate()
        {
            if (User != null)
            {
                User.Validate();
            }
        }
    }
}
