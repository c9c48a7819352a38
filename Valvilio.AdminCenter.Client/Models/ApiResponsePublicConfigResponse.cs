/*
 * Envelope for the public configuration reply, with the payload under "success" and the error list
 * under "errors"; it has no Validate, so the payload goes unchecked here.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponsePublicConfigResponse
    {
        public ApiResponsePublicConfigResponse()
        {
        }

        public ApiResponsePublicConfigResponse(PublicConfigResponse success = null, IList<ErrorDto> errors = null)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public PublicConfigResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }

    }
}
