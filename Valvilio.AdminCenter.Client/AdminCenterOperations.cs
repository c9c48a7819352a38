/*
 * Implements every AdminCenter operation interface as a thin mapping. Each method picks an HTTP
 * verb, builds a path relative to the client's base address, and passes it with an optional body,
 * the custom headers and the cancellation token to AdminCenterClient.SendAsync. It returns that
 * call's task directly without awaiting it. The one client given to the constructor is shared by
 * all routes, and no other state is kept between calls. Query strings come from the static
 * AdminCenterClient.Query, built from name/value pairs and appended to a bare path. Each member is
 * an explicit interface implementation, so callers reach an operation only through one of the
 * fifteen interfaces.
 */
namespace Valvilio.AdminCenter.Client
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Rest;
    using Models;
    using Headers = System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>;

    /// <summary>
    /// The route table of the AdminCenter API: one entry per operation of the 15 groups, giving its verb, path
    /// (relative to <see cref="AdminCenterClient.BaseUri"/>) and request body.
    /// </summary>
    internal sealed class AdminCenterOperations : IAccessDeviceGroups, IAccessDevices, IAccessOrganizations, ICloudTags, IConfig, IDeviceGroups, IDevices, INamespaces, IOrganizations, IPermissions, IPublicConfig, IRoles, ISeedOrganizations, ISeedUsers, IUsers
    {
        /// <summary>
        /// Every route forwards to this one client; it is set once in the constructor and never
        /// replaced, so all operation groups share its configuration.
        /// </summary>
        private readonly AdminCenterClient client;

        /// <summary>
        /// Takes the client whose SendAsync and base address every route in this class depends on.
        /// </summary>
        public AdminCenterOperations(AdminCenterClient client)
        {
            this.client = client;
        }

        // AccessDeviceGroups
        Task<HttpOperationResponse<ApiResponseAccessDeviceGroupCreateResponse>> IAccessDeviceGroups.PostWithHttpMessagesAsync(AccessDeviceGroupCreateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            // As an explicit implementation, this method can be called only through
            // IAccessDeviceGroups, so the optional defaults callers see (null model, null headers,
            // default token) come from the interface declaration, not from this signature.
            return client.SendAsync<ApiResponseAccessDeviceGroupCreateResponse>(HttpMethod.Post, "accessDeviceGroups", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> IAccessDeviceGroups.DeleteWithHttpMessagesAsync(int id, Headers customHeaders, CancellationToken cancellationToken)
        {
            // The int id is formatted into the path, so an id of 42 becomes accessDeviceGroups/42;
            // deletes pass null as the body.
            return client.SendAsync<ApiResponseEmptySuccessResponse>(HttpMethod.Delete, $"accessDeviceGroups/{id}", null, customHeaders, cancellationToken);
        }

        // AccessDevices
        Task<HttpOperationResponse<ApiResponseAccessDeviceCreateResponse>> IAccessDevices.PostWithHttpMessagesAsync(AccessDeviceCreateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Same POST-with-model route as access device groups, on the accessDevices path.
            return client.SendAsync<ApiResponseAccessDeviceCreateResponse>(HttpMethod.Post, "accessDevices", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> IAccessDevices.DeleteWithHttpMessagesAsync(int id, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Same int-id delete as above: an id of 7 gives accessDevices/7 with no body.
            return client.SendAsync<ApiResponseEmptySuccessResponse>(HttpMethod.Delete, $"accessDevices/{id}", null, customHeaders, cancellationToken);
        }

        // AccessOrganizations
        Task<HttpOperationResponse<ApiResponseAccessOrganizationCreateResponse>> IAccessOrganizations.PostWithHttpMessagesAsync(AccessOrganizationCreateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Create posts the model to the bare accessOrganizations path.
            return client.SendAsync<ApiResponseAccessOrganizationCreateResponse>(HttpMethod.Post, "accessOrganizations", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> IAccessOrganizations.DeleteWithHttpMessagesAsync(int id, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Deletes by int id under accessOrganizations, with a null body.
            return client.SendAsync<ApiResponseEmptySuccessResponse>(HttpMethod.Delete, $"accessOrganizations/{id}", null, customHeaders, cancellationToken);
        }

        // CloudTags
        Task<HttpOperationResponse<ApiResponseCloudTagGetListResponse>> ICloudTags.GetWithHttpMessagesAsync(Guid? namespaceId, Headers customHeaders, CancellationToken cancellationToken)
        {
            // The single namespaceId pair goes to AdminCenterClient.Query and the result is
            // appended to the bare cloudTags path; the nullable Guid is passed unchanged, so how a
            // null value is rendered is decided inside Query.
            return client.SendAsync<ApiResponseCloudTagGetListResponse>(HttpMethod.Get, "cloudTags" + AdminCenterClient.Query(("namespaceId", namespaceId)), null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseCloudTagCreateResponse>> ICloudTags.PostWithHttpMessagesAsync(CloudTagCreateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Create posts the model to the same cloudTags path that the list call reads with GET;
            // only the verb and body separate them.
            return client.SendAsync<ApiResponseCloudTagCreateResponse>(HttpMethod.Post, "cloudTags", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseCloudTagGetResponse>> ICloudTags.Get1WithHttpMessagesAsync(Guid id, Headers customHeaders, CancellationToken cancellationToken)
        {
            // A Guid in an interpolated string uses its default hyphenated format, so an id of
            // 1c2d3e4f-5a6b-4c7d-8e9f-0a1b2c3d4e5f gives
            // cloudTags/1c2d3e4f-5a6b-4c7d-8e9f-0a1b2c3d4e5f.
            return client.SendAsync<ApiResponseCloudTagGetResponse>(HttpMethod.Get, $"cloudTags/{id}", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseCloudTagUpdateResponse>> ICloudTags.PutWithHttpMessagesAsync(Guid id, CloudTagUpdateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Update uses PUT on the same cloudTags/{id} path as the single read and delete, and
            // carries the model as the body.
            return client.SendAsync<ApiResponseCloudTagUpdateResponse>(HttpMethod.Put, $"cloudTags/{id}", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> ICloudTags.DeleteWithHttpMessagesAsync(Guid id, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Single delete uses DELETE with no body, unlike the batch delete further down.
            return client.SendAsync<ApiResponseEmptySuccessResponse>(HttpMethod.Delete, $"cloudTags/{id}", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseCloudTagsCreateResponse>> ICloudTags.CreateBatchWithHttpMessagesAsync(CloudTagsCreateRequest body, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Batch create uses the same POST verb as the single create but targets the batch
            // sub-path and sends the batch request object as the body.
            return client.SendAsync<ApiResponseCloudTagsCreateResponse>(HttpMethod.Post, "cloudTags/batch", body, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseCloudTagsUpdateResponse>> ICloudTags.UpdateBatchWithHttpMessagesAsync(CloudTagsUpdateRequest body, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Batch update uses PUT on the same cloudTags/batch path as batch create; the verb
            // alone tells the server which operation is meant.
            return client.SendAsync<ApiResponseCloudTagsUpdateResponse>(HttpMethod.Put, "cloudTags/batch", body, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> ICloudTags.DeleteBatchWithHttpMessagesAsync(CloudTagsDeleteRequest body, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Batch delete is a POST to its own cloudTags/batch/delete path rather than a DELETE,
            // and sends the list of tags to remove as the body; switching the verb or path would
            // change the route the server receives.
            return client.SendAsync<ApiResponseEmptySuccessResponse>(HttpMethod.Post, "cloudTags/batch/delete", body, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseCategoryGetListResponse>> ICloudTags.CategoriesWithHttpMessagesAsync(Headers customHeaders, CancellationToken cancellationToken)
        {
            // A fixed sub-path under cloudTags, with no body and no query string.
            return client.SendAsync<ApiResponseCategoryGetListResponse>(HttpMethod.Get, "cloudTags/categories", null, customHeaders, cancellationToken);
        }

        // Config
        Task<HttpOperationResponse<ApiResponseConfigResponse>> IConfig.GetWithHttpMessagesAsync(Headers customHeaders, CancellationToken cancellationToken)
        {
            // A body-less GET on the config path; the public configuration is read from a separate
            // path further down.
            return client.SendAsync<ApiResponseConfigResponse>(HttpMethod.Get, "config", null, customHeaders, cancellationToken);
        }

        // DeviceGroups
        Task<HttpOperationResponse<ApiResponseDeviceGroupGetListResponse>> IDeviceGroups.GetWithHttpMessagesAsync(Headers customHeaders, CancellationToken cancellationToken)
        {
            // Device groups follow the common pattern of the full CRUD groups: list and create on
            // the bare path, and read, update and delete on path/{id}.
            return client.SendAsync<ApiResponseDeviceGroupGetListResponse>(HttpMethod.Get, "deviceGroups", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseDeviceGroupCreateResponse>> IDeviceGroups.PostWithHttpMessagesAsync(DeviceGroupCreateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseDeviceGroupCreateResponse>(HttpMethod.Post, "deviceGroups", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseDeviceGroupGetResponse>> IDeviceGroups.Get1WithHttpMessagesAsync(Guid id, Headers customHeaders, CancellationToken cancellationToken)
        {
            // The Guid id is formatted with its default hyphenated form into deviceGroups/{id}.
            return client.SendAsync<ApiResponseDeviceGroupGetResponse>(HttpMethod.Get, $"deviceGroups/{id}", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseDeviceGroupUpdateResponse>> IDeviceGroups.PutWithHttpMessagesAsync(Guid id, DeviceGroupUpdateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseDeviceGroupUpdateResponse>(HttpMethod.Put, $"deviceGroups/{id}", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> IDeviceGroups.DeleteWithHttpMessagesAsync(Guid id, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseEmptySuccessResponse>(HttpMethod.Delete, $"deviceGroups/{id}", null, customHeaders, cancellationToken);
        }

        // Devices
        Task<HttpOperationResponse<ApiResponseDeviceGetListResponse>> IDevices.GetWithHttpMessagesAsync(Headers customHeaders, CancellationToken cancellationToken)
        {
            // Devices repeat the same five-route pattern on the devices path.
            return client.SendAsync<ApiResponseDeviceGetListResponse>(HttpMethod.Get, "devices", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseDeviceCreateResponse>> IDevices.PostWithHttpMessagesAsync(DeviceCreateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseDeviceCreateResponse>(HttpMethod.Post, "devices", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseDeviceGetResponse>> IDevices.Get1WithHttpMessagesAsync(Guid id, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseDeviceGetResponse>(HttpMethod.Get, $"devices/{id}", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseDeviceUpdateResponse>> IDevices.PutWithHttpMessagesAsync(Guid id, DeviceUpdateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseDeviceUpdateResponse>(HttpMethod.Put, $"devices/{id}", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> IDevices.DeleteWithHttpMessagesAsync(Guid id, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseEmptySuccessResponse>(HttpMethod.Delete, $"devices/{id}", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseDeviceSearchResponse>> IDevices.SearchWithHttpMessagesAsync(string thingId, Guid? organizationId, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Two pairs go to Query in this order, thingId then organizationId, and the result is
            // appended to devices/search. This method does no escaping of its own, so any encoding
            // of the thingId string is left to Query.
            return client.SendAsync<ApiResponseDeviceSearchResponse>(HttpMethod.Get, "devices/search" + AdminCenterClient.Query(("thingId", thingId), ("organizationId", organizationId)), null, customHeaders, cancellationToken);
        }

        // Namespaces
        Task<HttpOperationResponse<ApiResponseNamespaceGetResponse>> INamespaces.GetWithHttpMessagesAsync(Guid id, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Here the plain Get is the single read by Guid on namespaces/{id}, matching the
            // reversed naming in INamespaces.
            return client.SendAsync<ApiResponseNamespaceGetResponse>(HttpMethod.Get, $"namespaces/{id}", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseNamespaceUpdateResponse>> INamespaces.PutWithHttpMessagesAsync(Guid id, NamespaceUpdateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseNamespaceUpdateResponse>(HttpMethod.Put, $"namespaces/{id}", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> INamespaces.DeleteWithHttpMessagesAsync(Guid id, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseEmptySuccessResponse>(HttpMethod.Delete, $"namespaces/{id}", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseNamespaceGetListResponse>> INamespaces.Get1WithHttpMessagesAsync(Guid? organization, IList<string> namespaceNames, Headers customHeaders, CancellationToken cancellationToken)
        {
            // The list call passes a nullable Guid under the name organization and a string list
            // under namespaceNames to Query; how a null value or a list of several names becomes
            // query text is decided inside Query.
            return client.SendAsync<ApiResponseNamespaceGetListResponse>(HttpMethod.Get, "namespaces" + AdminCenterClient.Query(("organization", organization), ("namespaceNames", namespaceNames)), null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseNamespaceCreateResponse>> INamespaces.PostWithHttpMessagesAsync(NamespaceCreateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Create posts to the bare namespaces path, the same path the list call reads with
            // GET.
            return client.SendAsync<ApiResponseNamespaceCreateResponse>(HttpMethod.Post, "namespaces", model, customHeaders, cancellationToken);
        }

        // Organizations
        Task<HttpOperationResponse<ApiResponseOrganizationGetListResponse>> IOrganizations.GetWithHttpMessagesAsync(Headers customHeaders, CancellationToken cancellationToken)
        {
            // Organizations use the same five-route pattern on the organizations path.
            return client.SendAsync<ApiResponseOrganizationGetListResponse>(HttpMethod.Get, "organizations", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseOrganizationCreateResponse>> IOrganizations.PostWithHttpMessagesAsync(OrganizationCreateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseOrganizationCreateResponse>(HttpMethod.Post, "organizations", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseOrganizationGetResponse>> IOrganizations.Get1WithHttpMessagesAsync(Guid id, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Single read by Guid on organizations/{id}, with no body.
            return client.SendAsync<ApiResponseOrganizationGetResponse>(HttpMethod.Get, $"organizations/{id}", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseOrganizationUpdateResponse>> IOrganizations.PutWithHttpMessagesAsync(Guid id, OrganizationUpdateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseOrganizationUpdateResponse>(HttpMethod.Put, $"organizations/{id}", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> IOrganizations.DeleteWithHttpMessagesAsync(Guid id, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseEmptySuccessResponse>(HttpMethod.Delete, $"organizations/{id}", null, customHeaders, cancellationToken);
        }

        // Permissions
        Task<HttpOperationResponse<ApiResponsePermissionGetListResponse>> IPermissions.GetWithHttpMessagesAsync(Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponsePermissionGetListResponse>(HttpMethod.Get, "permissions", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponsePermissionsCheckResponse>> IPermissions.CheckWithHttpMessagesAsync(PermissionsCheckRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Check is a POST that sends its request model as the body, so the question being
            // asked travels in the body rather than the query string.
            return client.SendAsync<ApiResponsePermissionsCheckResponse>(HttpMethod.Post, "permissions/check", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseDescribeAccessibleAssetsResponse>> IPermissions.DescribeAccessibleAssetsWithHttpMessagesAsync(DescribeAccessibleAssetsRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Also a POST with a body, sent to a named action path under permissions rather than
            // to an id.
            return client.SendAsync<ApiResponseDescribeAccessibleAssetsResponse>(HttpMethod.Post, "permissions/describeAccessibleAssets", model, customHeaders, cancellationToken);
        }

        // PublicConfig
        Task<HttpOperationResponse<ApiResponsePublicConfigResponse>> IPublicConfig.GetWithHttpMessagesAsync(Headers customHeaders, CancellationToken cancellationToken)
        {
            // publicConfig is a separate top-level path from config; both are body-less GETs, but
            // they decode into different response types.
            return client.SendAsync<ApiResponsePublicConfigResponse>(HttpMethod.Get, "publicConfig", null, customHeaders, cancellationToken);
        }

        // Roles
        Task<HttpOperationResponse<ApiResponseRoleGetListResponse>> IRoles.GetWithHttpMessagesAsync(Headers customHeaders, CancellationToken cancellationToken)
        {
            // Roles use the same five-route pattern on the roles path.
            return client.SendAsync<ApiResponseRoleGetListResponse>(HttpMethod.Get, "roles", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseRoleCreateResponse>> IRoles.PostWithHttpMessagesAsync(RoleCreateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseRoleCreateResponse>(HttpMethod.Post, "roles", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseRoleGetResponse>> IRoles.Get1WithHttpMessagesAsync(Guid id, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Single read by Guid on roles/{id}, with no body.
            return client.SendAsync<ApiResponseRoleGetResponse>(HttpMethod.Get, $"roles/{id}", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseRoleUpdateResponse>> IRoles.PutWithHttpMessagesAsync(Guid id, RoleUpdateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseRoleUpdateResponse>(HttpMethod.Put, $"roles/{id}", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> IRoles.DeleteWithHttpMessagesAsync(Guid id, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseEmptySuccessResponse>(HttpMethod.Delete, $"roles/{id}", null, customHeaders, cancellationToken);
        }

        // SeedOrganizations
        Task<HttpOperationResponse<ApiResponseCreateOrUpdateSeedOrganizationResponse>> ISeedOrganizations.CreateOrUpdateWithHttpMessagesAsync(CreateOrUpdateSeedOrganizationRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Create-or-update is a PUT to the bare seedOrganizations path with no id segment, so
            // the model body is the only thing that identifies the organization.
            return client.SendAsync<ApiResponseCreateOrUpdateSeedOrganizationResponse>(HttpMethod.Put, "seedOrganizations", model, customHeaders, cancellationToken);
        }

        // SeedUsers
        Task<HttpOperationResponse<ApiResponseCreateOrUpdateSeedUserResponse>> ISeedUsers.CreateOrUpdateWithHttpMessagesAsync(CreateOrUpdateSeedUserRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Same PUT-without-id shape as seedOrganizations, on the seedUsers path.
            return client.SendAsync<ApiResponseCreateOrUpdateSeedUserResponse>(HttpMethod.Put, "seedUsers", model, customHeaders, cancellationToken);
        }

        // Users
        Task<HttpOperationResponse<ApiResponseUserGetListResponse>> IUsers.GetWithHttpMessagesAsync(Headers customHeaders, CancellationToken cancellationToken)
        {
            // Body-less GET on the bare users path, returning the list response type.
            return client.SendAsync<ApiResponseUserGetListResponse>(HttpMethod.Get, "users", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseUserCreateResponse>> IUsers.PostWithHttpMessagesAsync(UserCreateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            return client.SendAsync<ApiResponseUserCreateResponse>(HttpMethod.Post, "users", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseUserGetResponse>> IUsers.GetCurrentUserWithHttpMessagesAsync(Headers customHeaders, CancellationToken cancellationToken)
        {
            // users/current is a fixed sub-path with no id and no query, so nothing in the route
            // selects which user is returned.
            return client.SendAsync<ApiResponseUserGetResponse>(HttpMethod.Get, "users/current", null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseUserGetResponse>> IUsers.SearchWithHttpMessagesAsync(string email, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Only the email pair goes to Query, and the result is appended to users/search; the
            // response type is the same single-user type that users/current returns.
            return client.SendAsync<ApiResponseUserGetResponse>(HttpMethod.Get, "users/search" + AdminCenterClient.Query(("email", email)), null, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseUserUpdateResponse>> IUsers.PutWithHttpMessagesAsync(Guid id, UserUpdateRequest model, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Update sends PUT to users/{id} with the model as body, although none of these routes
            // reads a user by id with GET.
            return client.SendAsync<ApiResponseUserUpdateResponse>(HttpMethod.Put, $"users/{id}", model, customHeaders, cancellationToken);
        }

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> IUsers.DeleteWithHttpMessagesAsync(Guid id, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Deletes by Guid on users/{id}, passing null as the body and returning the shared
            // empty success response type.
            return client.SendAsync<ApiResponseEmptySuccessResponse>(HttpMethod.Delete, $"users/{id}", null, customHeaders, cancellationToken);
        }
    }
}
