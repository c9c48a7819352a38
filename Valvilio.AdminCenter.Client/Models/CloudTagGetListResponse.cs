/*
 * Holds the cloud tags listed under "cloudTags"; with no Validate here, the items' own Validate is
 * not called through this type.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class CloudTagGetListResponse
    {
        public CloudTagGetListResponse()
        {
        }

        public CloudTagGetListResponse(IList<CloudTagDto> cloudTags = null)
        {
            this.CloudTags = cloudTags;
        }

        [JsonProperty(PropertyName = "cloudTags")]
        public IList<CloudTagDto> CloudTags { get; set; }
    }
}
