namespace Valvilio.AdminCenter.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Replicated comapp permissions check response.
    /// </summary>
    public partial class PermissionsCheckResponse
    {
        /// <summary>
        /// Initializes a new instance of the PermissionsCheckResponse class.
        /// </summary>
        public PermissionsCheckResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PermissionsCheckResponse class.
        /// </summary>
        public PermissionsCheckResponse(PermissionsCheckResultDto checkResult = null)
        {
            // Stored as given.
            CheckResult = checkResult;
        }

        /// <summary>
        /// Result of the permission check.
        /// </summary>
        [JsonProperty(PropertyName = "checkResult")]
        public PermissionsCheckResultDto CheckResult { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // A response with no result passes, so callers must handle a null CheckResult
            // themselves, since it then carries no SecurityResult at all.
            // PermissionsCheckResultDto.Validate is empty.
            if (CheckResult != null)
            {
                CheckResult.Validate();
            }
        }
    }
}
