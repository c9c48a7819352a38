/*
 * Describes a user to create: name, identity name, email and an application flag, each mapped to a
 * camelCase JSON key.
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    public class UserCreateDto
    {
        public UserCreateDto()
        {
        }

        /// <summary>
        /// The flag comes first because a non-optional parameter must precede the optional strings,
        /// which default to null.
        /// </summary>
        public UserCreateDto(bool isApplication, string name = default(string), string identityName = default(string), string email = default(string))
        {
            Name = name;
            IdentityName = identityName;
            Email = email;
            IsApplication = isApplication;
        }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "identityName")]
        public string IdentityName { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "isApplication")]
        public bool IsApplication { get; set; }

        /// <summary>
        /// Validate checks nothing, so UserCreateRequest.Validate accepts any user.
        /// </summary>
        public virtual void Validate()
        {
        }
    }
}
