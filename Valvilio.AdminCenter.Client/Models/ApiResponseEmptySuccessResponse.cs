/*
 * Envelope for a reply whose success payload has no fixed type: Success is a plain object that
 * takes whatever sits under "success", beside the "errors" list. Unlike its siblings, it has no
 * Validate.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseEmptySuccessResponse
    {
        public ApiResponseEmptySuccessResponse()
        {
        }

        public ApiResponseEmptySuccessResponse(object success = null, IList<ErrorDto> errors = null)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public object Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }
    }
}
