/*
 * Wraps a new user under the JSON key "user" to form the create request body.
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    public class UserCreateRequest
    {
        public UserCreateRequest()
        {
        }

        public UserCreateRequest(UserCreateDto user = default(UserCreateDto))
        {
            User = user;
        }

        [JsonProperty(PropertyName = "user")]
        public UserCreateDto User { get; set; }

        /// <summary>
        /// Delegates to the user's Validate when a user is set; a request with no user passes.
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
