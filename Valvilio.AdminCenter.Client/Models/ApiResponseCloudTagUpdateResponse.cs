/*
 * Envelope for updating one cloud tag, with the updated result under "success" and error entries
 * under "errors".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseCloudTagUpdateResponse
    {
        public ApiResponseCloudTagUpdateResponse()
        {
        }

        public ApiResponseCloudTagUpdateResponse(CloudTagUpdateResponse success = default, IList<ErrorDto> errors = default)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public CloudTagUpdateResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }

        public virtual void Validate()
        {
            // Validation reaches Success only; a null Success, as in an error-only body, is
            // skipped, and Errors is not inspected.
            Success?.Validate();
        }
    }
}
