namespace Valvilio.AdminCenter.Client.Models
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// organization which is used for creation
    /// </summary>
    public partial class OrganizationCreateDto
    {
        /// <summary>
        /// Initializes a new instance of the OrganizationCreateDto class.
        /// </summary>
        public OrganizationCreateDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the OrganizationCreateDto class.
        /// </summary>
        public OrganizationCreateDto(Guid parentOrganization, string name = null)
        {
            // Name may be null; Validate is empty, so nothing checks it.
            Name = name;
            // ParentOrganization is a non-nullable Guid and a required constructor argument, so
            // every instance holds a parent id. OrganizationDto, in contrast, allows a null
            // parent.
            ParentOrganization = parentOrganization;
        }

        /// <summary>
        /// name of organization
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// id of parent organization
        /// </summary>
        [JsonProperty(PropertyName = "parentOrganization")]
        public Guid ParentOrganization { get; set; }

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
