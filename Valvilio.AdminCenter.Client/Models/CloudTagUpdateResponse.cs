/*
 * Carries the updated cloud tag from "cloudTag"; Validate forwards to CloudTagDto.Validate, which
 * checks nothing, so any tag or null passes.
 */
using Newtonsoft.Json;

namespace Valvilio.AdminCenter.Client.Models
{
    public class CloudTagUpdateResponse
    {
        public CloudTagUpdateResponse()
        {
        }

        public CloudTagUpdateResponse(CloudTagDto cloudTag = null)
        {
            CloudTag = cloudTag;
        }

        [JsonProperty(PropertyName = "cloudTag")]
        public CloudTagDto CloudTag { get; set; }

        public virtual void Validate()
        {
            if(CloudTag != null) { CloudTag.Validate(); }
        }
    }
}
