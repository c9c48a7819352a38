/*
 * Lists the ids of cloud tags to delete under "cloudTagIds"; the element type is Guid?, so the
 * type itself allows null entries in the list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class CloudTagsDeleteRequest
    {
        public CloudTagsDeleteRequest()
        {
        }

        public CloudTagsDeleteRequest(IList<Guid?> cloudTagIds = null)
        {
            CloudTagIds = cloudTagIds;
        }

        [JsonProperty(PropertyName = "cloudTagIds")]
        public IList<Guid?> CloudTagIds { get; set; }
    }
}
