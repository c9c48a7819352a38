/*
 * Envelope for the multi-tag creation call, with "success" and "errors" parts; it defines no
 * Validate, so callers get the payload exactly as deserialized.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseCloudTagsCreateResponse
    {
        public ApiResponseCloudTagsCreateResponse()
        {
        }

        /// <summary>
        /// Both arguments default to null.
        /// </summary>
        public ApiResponseCloudTagsCreateResponse(CloudTagsCreateResponse success = default, IList<ErrorDto> errors = default)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public CloudTagsCreateResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }
    }
}
