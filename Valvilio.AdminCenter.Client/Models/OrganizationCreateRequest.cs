namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// request for create organization
    /// </summary>
    public partial class OrganizationCreateRequest
    {
        /// <summary>
        /// Initializes a new instance of the OrganizationCreateRequest class.
        /// </summary>
        public OrganizationCreateRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the OrganizationCreateRequest class.
        /// </summary>
        public OrganizationCreateRequest(OrganizationCreateDto organization = null)
        {
            // Null is accepted and stored.
            Organization = organization;
        }

        /// <summary>
        /// organization object which should be created
        /// </summary>
        [JsonProperty(PropertyName = "organization")]
        public OrganizationCreateDto Organization { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // A request with no organization passes. A present one goes to
            // OrganizationCreateDto.Validate, which has an empty body, so no field checks run
            // here.
            if (Organization != null)
            {
                Organization.Validate();
            }
        }
    }
}
