/*
 * Envelope for the call that describes the assets a caller can reach, holding that result under
 * "success" and error entries under "errors", with no Validate method.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseDescribeAccessibleAssetsResponse
    {
        public ApiResponseDescribeAccessibleAssetsResponse()
        {
        }

        /// <summary>
        /// Both arguments default to null and are stored as given.
        /// </summary>
        public ApiResponseDescribeAccessibleAssetsResponse(DescribeAccessibleAssetsResponse success = default, IList<ErrorDto> errors = default)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public DescribeAccessibleAssetsResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }
    }
}
