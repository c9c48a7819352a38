namespace Valvilio.AdminCenter.Client.Models
{
    using System.Collections;
    using System.Collections.Generic;
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// response of get organization list
    /// </summary>
    public partial class OrganizationGetListResponse
    {
        /// <summary>
        /// Initializes a new instance of the OrganizationGetListResponse class.
        /// </summary>
        public OrganizationGetListResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the OrganizationGetListResponse class.
        /// </summary>
        public OrganizationGetListResponse(IList<OrganizationDto> organizations = null)
        {
            // The list is stored as given and may be null or empty. No Validate method exists
            // here, so the organizations in it are not validated by this wrapper.
            Organizations = organizations;
        }

        /// <summary>
        /// list of organizations
        /// </summary>
        [JsonProperty(PropertyName = "organizations")]
        public IList<OrganizationDto> Organizations { get; set; }

    }
}
