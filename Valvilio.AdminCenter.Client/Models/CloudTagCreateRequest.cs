/*
 * Wraps one cloud tag to create under the "cloudTag" key; Validate forwards to
 * CloudTagCreateDto.Validate only when a tag is set, so a null tag passes.
 */
using Newtonsoft.Json;

namespace Valvilio.AdminCenter.Client.Models
{
    public class CloudTagCreateRequest
    {
        public CloudTagCreateRequest()
        {
        }

        public CloudTagCreateRequest(CloudTagCreateDto cloudTag = null)
        {
            CloudTag = cloudTag;
        }

        [JsonProperty(PropertyName = "cloudTag")]
        public CloudTagCreateDto CloudTag { get; set; }

        public virtual void Validate()
        {
            if(CloudTag != null) { CloudTag.Validate(); }
        }
    }
}
