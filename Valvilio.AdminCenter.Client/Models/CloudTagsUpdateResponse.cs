/*
 * Returns the updated cloud tags as a CloudTagDto list under "cloudTags", kept as deserialized and
 * null when the key is absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class CloudTagsUpdateResponse
    {
        public CloudTagsUpdateResponse()
        {
        }

        public CloudTagsUpdateResponse(IList<CloudTagDto> cloudTags = null)
        {
            this.CloudTags = cloudTags;
        }

        [JsonProperty(PropertyName = "cloudTags")]
        public IList<CloudTagDto> CloudTags { get; set; }
    }
}
