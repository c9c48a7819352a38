namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// request for update organization
    /// </summary>
    public partial class OrganizationUpdateRequest
    {
        /// <summary>
        /// Initializes a new instance of the OrganizationUpdateRequest class.
        /// </summary>
        public OrganizationUpdateRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the OrganizationUpdateRequest class.
        /// </summary>
        public OrganizationUpdateRequest(OrganizationUpdateDto organization = null)
        {
            // Null is accepted and stored.
            Organization = organization;
        }

        /// <summary>
        /// organization object which should be updated
        /// </summary>
        [JsonProperty(PropertyName = "organization")]
        public OrganizationUpdateDto Organization { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // A request with no organization passes. A present one goes to
            // OrganizationUpdateDto.Validate, which has an empty body, so no field checks run
            // here.
            if (Organization != null)
            {
                Organization.Validate();
            }
        }
    }
}
