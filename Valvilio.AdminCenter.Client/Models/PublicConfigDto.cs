namespace Valvilio.AdminCenter.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// public config
    /// </summary>
    public partial class PublicConfigDto
    {
        /// <summary>
        /// Initializes a new instance of the PublicConfigDto class.
        /// </summary>
        public PublicConfigDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PublicConfigDto class.
        /// </summary>
        public PublicConfigDto(SsoConfig ssoConfig = null)
        {
            // SsoConfig may be null. There is no Validate method here, so nothing is checked on
            // this object or on SsoConfig through it.
            SsoConfig = ssoConfig;
        }

        /// <summary>
        /// SSO config
        /// </summary>
        [JsonProperty(PropertyName = "ssoConfig")]
        public SsoConfig SsoConfig { get; set; }

    }
}
