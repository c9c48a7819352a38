/*
 * Wraps one ConfigDto under the "config" key; nothing here checks that it is present.
 */
using Newtonsoft.Json;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ConfigResponse
    {
        public ConfigResponse()
        {
        }

        public ConfigResponse(ConfigDto config = null)
        {
            this.Config = config;
        }

        [JsonProperty(PropertyName = "config")]
        public ConfigDto Config { get; set; }
    }
}
