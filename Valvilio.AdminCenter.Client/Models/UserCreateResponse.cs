/*
 * Holds the created user as returned under the JSON key "user".
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    public class UserCreateResponse
    {
        public UserCreateResponse()
        {
        }

        public UserCreateResponse(UserDto user = default(UserDto))
        {
            User = user;
        }

        [JsonProperty(PropertyName = "user")]
        public UserDto User { get; set; }

        /// <summary>
        /// Validation walks the user's access lists through UserDto.Validate and does nothing when
        /// User is null.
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
