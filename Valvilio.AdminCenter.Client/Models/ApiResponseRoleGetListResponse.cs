/*
 * Envelope for a role list reply holding the "success" payload and the "errors" list; with no
 * Validate, the payload is not checked through this type.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseRoleGetListResponse
    {
        public ApiResponseRoleGetListResponse()
        {
        }

        public ApiResponseRoleGetListResponse(RoleGetListResponse success = null, IList<ErrorDto> errors = null)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public RoleGetListResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }

    }
}
