/*
 * Returns the seed user under "seedUser", the same key and type the request sends.
 */
using Newtonsoft.Json;

namespace Valvilio.AdminCenter.Client.Models
{
    public class CreateOrUpdateSeedUserResponse
    {
        public CreateOrUpdateSeedUserResponse()
        {
        }

        public CreateOrUpdateSeedUserResponse(SeedUserDto seedUser = null)
        {
            SeedUser = seedUser;
        }

        [JsonProperty(PropertyName = "seedUser")]
        public SeedUserDto SeedUser { get; set; }
    }
}
