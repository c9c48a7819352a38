/*
 * Wraps one cloud tag update under the "cloudTag" key; Validate forwards to
 * CloudTagUpdateDto.Validate only when a tag is set, so null passes.
 */
using Newtonsoft.Json;

namespace Valvilio.AdminCenter.Client.Models
{
    public class CloudTagUpdateRequest
    {
        public CloudTagUpdateRequest()
        {
        }

        public CloudTagUpdateRequest(CloudTagUpdateDto cloudTag = null)
        {
            CloudTag = cloudTag;
        }

        [JsonProperty(PropertyName = "cloudTag")]
        public CloudTagUpdateDto CloudTag { get; set; }

        public virtual void Validate()
        {
            if(CloudTag != null) { CloudTag.Validate(); }
        }
    }
}
