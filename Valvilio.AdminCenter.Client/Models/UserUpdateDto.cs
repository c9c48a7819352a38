/*
 * Holds the only user field sent on update, the name, under the JSON key "name".
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    public class UserUpdateDto
    {
        public UserUpdateDto()
        {
        }

        public UserUpdateDto(string name = default(string))
        {
            Name = name;
        }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
