/*
 * Envelope for the multi-tag update call, pairing a "success" payload with an "errors" list; no
 * Validate method is defined here.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseCloudTagsUpdateResponse
    {
        public ApiResponseCloudTagsUpdateResponse()
        {
        }

        /// <summary>
        /// Stores both arguments as given; each defaults to null.
        /// </summary>
        public ApiResponseCloudTagsUpdateResponse(CloudTagsUpdateResponse success = default, IList<ErrorDto> errors = default)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public CloudTagsUpdateResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }
    }
}
