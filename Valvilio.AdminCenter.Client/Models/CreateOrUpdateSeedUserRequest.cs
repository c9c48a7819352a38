/*
 * Sends one SeedUserDto under "seedUser"; the response type uses the same key and payload type.
 */
using Newtonsoft.Json;

namespace Valvilio.AdminCenter.Client.Models
{
    public class CreateOrUpdateSeedUserRequest
    {
        public CreateOrUpdateSeedUserRequest()
        {
        }

        public CreateOrUpdateSeedUserRequest(SeedUserDto seedUser = null)
        {
            SeedUser = seedUser;
        }

        [JsonProperty(PropertyName = "seedUser")]
        public SeedUserDto SeedUser { get; set; }
    }
}
