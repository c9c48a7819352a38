/*
 * Returns the seed organization under "seedOrganization", mirroring the request; with no Validate
 * here, the payload is used as deserialized.
 */
using Newtonsoft.Json;

namespace Valvilio.AdminCenter.Client.Models
{
    public class CreateOrUpdateSeedOrganizationResponse
    {
        public CreateOrUpdateSeedOrganizationResponse()
        {
        }

        public CreateOrUpdateSeedOrganizationResponse(SeedOrganizationDto seedOrganization = null)
        {
            SeedOrganization = seedOrganization;
        }

        [JsonProperty(PropertyName = "seedOrganization")]
        public SeedOrganizationDto SeedOrganization { get; set; }
    }
}
