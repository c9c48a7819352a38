/*
 * Carries only an organization name, serialized under the JSON key "name", for seeding an
 * organization.
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    public class SeedOrganizationDto
    {
        public SeedOrganizationDto()
        {
        }

        public SeedOrganizationDto(string name = default(string))
        {
            Name = name;
        }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
