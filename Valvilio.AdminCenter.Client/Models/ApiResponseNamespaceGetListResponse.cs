/*
 * Envelope for a namespace list reply, pairing the "success" payload with the "errors" list;
 * unlike the single-item envelopes it has no Validate, so nothing here checks the payload.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseNamespaceGetListResponse
    {
        public ApiResponseNamespaceGetListResponse()
        {
        }

        public ApiResponseNamespaceGetListResponse(NamespaceGetListResponse success = null, IList<ErrorDto> errors = null)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public NamespaceGetListResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }

    }
}
