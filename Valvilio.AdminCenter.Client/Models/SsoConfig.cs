/*
 * Holds a single sign-on tenant and client id, mapped to the JSON keys "tenant" and "clientId";
 * either may be null.
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    public class SsoConfig
    {
        public SsoConfig()
        {
        }

        public SsoConfig(string tenant = default(string), string clientId = default(string))
        {
            Tenant = tenant;
            ClientId = clientId;
        }

        [JsonProperty(PropertyName = "tenant")]
        public string Tenant { get; set; }

        [JsonProperty(PropertyName = "clientId")]
        public string ClientId { get; set; }
    }
}
