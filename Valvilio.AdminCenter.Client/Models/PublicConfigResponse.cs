namespace Valvilio.AdminCenter.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// get public config response
    /// </summary>
    public partial class PublicConfigResponse
    {
        /// <summary>
        /// Initializes a new instance of the PublicConfigResponse class.
        /// </summary>
        public PublicConfigResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PublicConfigResponse class.
        /// </summary>
        public PublicConfigResponse(PublicConfigDto publicConfig = null)
        {
            // The content may be null, and no Validate exists on this wrapper, so an empty
            // response is not rejected here.
            PublicConfig = publicConfig;
        }

        /// <summary>
        /// reponse content
        /// </summary>
        [JsonProperty(PropertyName = "publicConfig")]
        public PublicConfigDto PublicConfig { get; set; }

    }
}
