/*
 * Envelope for a user list reply, pairing the "success" payload with the "errors" list; it defines
 * no Validate, so the payload is not checked here.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseUserGetListResponse
    {
        public ApiResponseUserGetListResponse()
        {
        }

        public ApiResponseUserGetListResponse(UserGetListResponse success = null, IList<ErrorDto> errors = null)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public UserGetListResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }

    }
}
