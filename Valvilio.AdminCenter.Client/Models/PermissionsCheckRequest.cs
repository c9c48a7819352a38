namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Replicated comapp permissions check request model.
    /// </summary>
    public partial class PermissionsCheckRequest
    {
        /// <summary>
        /// Initializes a new instance of the PermissionsCheckRequest class.
        /// </summary>
        public PermissionsCheckRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PermissionsCheckRequest class.
        /// </summary>
        public PermissionsCheckRequest(PermissionsCheckDto checkModel = null)
        {
            // Null is accepted and stored as given.
            CheckModel = checkModel;
        }

        /// <summary>
        /// Permissions check model.
        /// Binds either by identityName or by assetId.
        /// </summary>
        [JsonProperty(PropertyName = "checkModel")]
        public PermissionsCheckDto CheckModel { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // A request without a check model passes. A present one goes to
            // PermissionsCheckDto.Validate, which is empty, so the either/or binding noted on
            // CheckModel is not checked here.
            if (CheckModel != null)
            {
                CheckModel.Validate();
            }
        }
    }
}
