/*
 * Batch update body holding a list of CloudTagUpdateDto under "cloudTags"; without a Validate
 * here, the items are not checked through it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class CloudTagsUpdateRequest
    {
        public CloudTagsUpdateRequest()
        {
        }

        public CloudTagsUpdateRequest(IList<CloudTagUpdateDto> cloudTags = null)
        {
            this.CloudTags = cloudTags;
        }

        [JsonProperty(PropertyName = "cloudTags")]
        public IList<CloudTagUpdateDto> CloudTags { get; set; }
    }
}
