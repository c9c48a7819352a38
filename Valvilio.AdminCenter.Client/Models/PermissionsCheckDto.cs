namespace Valvilio.AdminCenter.Client.Models
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Permissions check model.
    /// </summary>
    public partial class PermissionsCheckDto
    {
        /// <summary>
        /// Initializes a new instance of the PermissionsCheckDto class.
        /// </summary>
        public PermissionsCheckDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PermissionsCheckDto class.
        /// </summary>
        /// <param name="assetId">User or API Account ID to check permissions
        /// for.</param>
        public PermissionsCheckDto(Guid assetId, string identityName = null, RequestedActionDto requestedAction = null)
        {
            IdentityName = identityName;
            // RequestedAction may be null.
            RequestedAction = requestedAction;
            // AssetId is a non-nullable Guid and a required argument, so it always holds a value
            // even when the check is meant to bind by identityName. With Validate empty, nothing
            // here enforces that exactly one of the two is used.
            AssetId = assetId;
        }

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
