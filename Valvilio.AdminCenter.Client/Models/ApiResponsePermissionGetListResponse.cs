/*
 * Envelope for a permission list reply, pairing the "success" payload with the "errors" list;
 * there is no Validate, so nothing here checks the payload.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponsePermissionGetListResponse
    {
        public ApiResponsePermissionGetListResponse()
        {
        }

        public ApiResponsePermissionGetListResponse(PermissionGetListResponse success = null, IList<ErrorDto> errors = null)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public PermissionGetListResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }

    }
}
