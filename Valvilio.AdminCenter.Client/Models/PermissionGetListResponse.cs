namespace Valvilio.AdminCenter.Client.Models
{
    using System.Collections;
    using System.Collections.Generic;
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// response of get permission list
    /// </summary>
    public partial class PermissionGetListResponse
    {
        /// <summary>
        /// Initializes a new instance of the PermissionGetListResponse class.
        /// </summary>
        public PermissionGetListResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PermissionGetListResponse class.
        /// </summary>
        public PermissionGetListResponse(IList<PermissionDto> permissions = null)
        {
            // The list is stored as given and may be null or empty. No Validate exists here, so
            // the permissions in it are not validated by this wrapper.
            Permissions = permissions;
        }

        /// <summary>
        /// list of permissions
        /// </summary>
        [JsonProperty(PropertyName = "permissions")]
        public IList<PermissionDto> Permissions { get; set; }

    }
}
