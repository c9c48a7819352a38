/*
 * Carries a display name and a fingerprint string for seeding a user, serialized as "displayName"
 * and "fingerprint"; both default to null.
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    public class SeedUserDto
    {
        public SeedUserDto()
        {
        }

        public SeedUserDto(string displayName = default(string), string fingerprint = default(string))
        {
            DisplayName = displayName;
            Fingerprint = fingerprint;
        }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "fingerprint")]
        public string Fingerprint { get; set; }
    }
}
