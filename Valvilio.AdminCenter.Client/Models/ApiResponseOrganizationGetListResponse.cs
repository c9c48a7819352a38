/*
 * Envelope for an organization list reply, pairing the "success" payload with the "errors" list;
 * it defines no Validate, so the payload is not checked through this type.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseOrganizationGetListResponse
    {
        public ApiResponseOrganizationGetListResponse()
        {
        }

        public ApiResponseOrganizationGetListResponse(OrganizationGetListResponse success = null, IList<ErrorDto> errors = null)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public OrganizationGetListResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }

    }
}
