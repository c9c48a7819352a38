/*
 * Batch create body holding a list of CloudTagCreateDto under "cloudTags"; it has no Validate, so
 * the items are not checked through it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class CloudTagsCreateRequest
    {
        public CloudTagsCreateRequest()
        {
        }

        public CloudTagsCreateRequest(IList<CloudTagCreateDto> cloudTags = null)
        {
            this.CloudTags = cloudTags;
        }

        [JsonProperty(PropertyName = "cloudTags")]
        public IList<CloudTagCreateDto> CloudTags { get; set; }
    }
}
