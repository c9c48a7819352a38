/*
 * Sends one SeedOrganizationDto under "seedOrganization"; the matching response uses the same key
 * and type, so one shape serves both directions.
 */
using Newtonsoft.Json;

namespace Valvilio.AdminCenter.Client.Models
{
    public class CreateOrUpdateSeedOrganizationRequest
    {
        public CreateOrUpdateSeedOrganizationRequest()
        {
        }

        public CreateOrUpdateSeedOrganizationRequest(SeedOrganizationDto seedOrganization = null)
        {
            SeedOrganization = seedOrganization;
        }

        [JsonProperty(PropertyName = "seedOrganization")]
        public SeedOrganizationDto SeedOrganization { get; set; }
    }
}
