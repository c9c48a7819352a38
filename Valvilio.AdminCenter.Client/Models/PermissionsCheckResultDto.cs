namespace Valvilio.AdminCenter.Client.Models
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Permission check result model.
    /// </summary>
    public partial class PermissionsCheckResultDto
    {
        /// <summary>
        /// Initializes a new instance of the PermissionsCheckResultDto class.
        /// </summary>
        public PermissionsCheckResultDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PermissionsCheckResultDto class.
        /// </summary>
        public PermissionsCheckResultDto(int securityResult, Guid assetId, string identityName = null, RequestedActionDto requestedAction = null)
        {
            // SecurityResult is a plain int, so any value can arrive, not only the three
            // documented ones. Test for == 1 rather than for "not -1", because 0 is also what an
            // int field left out of the JSON keeps.
            SecurityResult = securityResult;
            IdentityName = identityName;
            RequestedAction = requestedAction;
            // AssetId is a required Guid; IdentityName and RequestedAction may be null.
            AssetId = assetId;
        }

        /// <summary>
        /// Security result.
        /// CanDoWithEntity = 1
        /// NotApplicable = 0
        /// Denied = -1
        /// </summary>
        [JsonProperty(PropertyName = "securityResult")]
        public int SecurityResult { get; set; }

        /// <summary>
        /// Identity name the permissions should be checked for.
        /// </summary>
        [JsonProperty(PropertyName = "identityName")]
        public string IdentityName { get; set; }

        /// <summary>
        /// Requested action to perform.
        /// </summary>
        [JsonProperty(PropertyName = "requestedAction")]
        public RequestedActionDto RequestedAction { get; set; }

        /// <summary>
        /// User or API Account ID to check permissions for.
        /// </summary>
        [JsonProperty(PropertyName = "assetId")]
        public Guid AssetId { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
        }
    }
}
