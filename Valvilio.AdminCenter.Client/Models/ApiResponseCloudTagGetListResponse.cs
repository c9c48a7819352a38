/*
 * Envelope for the cloud tag list call, with a "success" payload and an "errors" list; it has no
 * Validate method, unlike the single-tag envelopes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseCloudTagGetListResponse
    {
        public ApiResponseCloudTagGetListResponse()
        {
        }

        /// <summary>
        /// Both parts default to null and are stored as given.
        /// </summary>
        public ApiResponseCloudTagGetListResponse(CloudTagGetListResponse success = default, IList<ErrorDto> errors = default)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public CloudTagGetListResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }
    }
}
