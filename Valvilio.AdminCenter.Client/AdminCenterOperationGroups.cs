/*
 * Declares one interface per AdminCenter resource group. Each method sends a single HTTP request
 * and resolves to an HttpOperationResponse wrapping the typed ApiResponse body. Each method also
 * takes an optional Headers map of extra request headers and an optional CancellationToken, and
 * request bodies default to null. AdminCenterOperations implements all fifteen interfaces at once,
 * mapping each method to a verb and path, so any signature change here must be mirrored there.
 * Several interfaces declare methods with the same name and parameter list but different return
 * types, so a single class can satisfy them only through explicit implementations.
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
    /// Access device groups are addressed by an int id, not by a Guid as in most other groups, and
    /// the interface offers only create and delete, with no list, read or update call.
    /// </summary>
    public interface IAccessDeviceGroups
    {
        Task<HttpOperationResponse<ApiResponseAccessDeviceGroupCreateResponse>> PostWithHttpMessagesAsync(AccessDeviceGroupCreateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// The id is an int here, so it is not interchangeable with the Guid ids of IDeviceGroups
        /// even though both groups deal with device groups.
        /// </summary>
        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> DeleteWithHttpMessagesAsync(int id, Headers customHeaders = null, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Same create-and-delete-only shape as IAccessDeviceGroups, again keyed by an int id.
    /// </summary>
    public interface IAccessDevices
    {
        Task<HttpOperationResponse<ApiResponseAccessDeviceCreateResponse>> PostWithHttpMessagesAsync(AccessDeviceCreateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> DeleteWithHttpMessagesAsync(int id, Headers customHeaders = null, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Same create-and-delete-only shape with int ids; the full set of organization operations,
    /// keyed by Guid, is in IOrganizations.
    /// </summary>
    public interface IAccessOrganizations
    {
        Task<HttpOperationResponse<ApiResponseAccessOrganizationCreateResponse>> PostWithHttpMessagesAsync(AccessOrganizationCreateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> DeleteWithHttpMessagesAsync(int id, Headers customHeaders = null, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Cloud tags have the widest surface of the groups: single-item list, create, read, update and
    /// delete by Guid, three batch calls that each take one request object covering many tags, and
    /// a category list.
    /// </summary>
    public interface ICloudTags
    {
        /// <summary>
        /// namespaceId is nullable and defaults to null; it travels as a query parameter rather
        /// than in the path, so the list call keeps one route whether or not it is given.
        /// </summary>
        Task<HttpOperationResponse<ApiResponseCloudTagGetListResponse>> GetWithHttpMessagesAsync(Guid? namespaceId = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseCloudTagCreateResponse>> PostWithHttpMessagesAsync(CloudTagCreateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get1 reads a single tag by Guid; the plain Get name is already taken by the list call,
        /// so the numeric suffix is what tells the two apart.
        /// </summary>
        Task<HttpOperationResponse<ApiResponseCloudTagGetResponse>> Get1WithHttpMessagesAsync(Guid id, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseCloudTagUpdateResponse>> PutWithHttpMessagesAsync(Guid id, CloudTagUpdateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> DeleteWithHttpMessagesAsync(Guid id, Headers customHeaders = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// The batch calls name their parameter body rather than model, so callers using named
        /// arguments must switch names between single and batch calls.
        /// </summary>
        Task<HttpOperationResponse<ApiResponseCloudTagsCreateResponse>> CreateBatchWithHttpMessagesAsync(CloudTagsCreateRequest body = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseCloudTagsUpdateResponse>> UpdateBatchWithHttpMessagesAsync(CloudTagsUpdateRequest body = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Batch delete takes a request object describing the tags to remove and returns the same
        /// empty success response type as the single delete.
        /// </summary>
        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> DeleteBatchWithHttpMessagesAsync(CloudTagsDeleteRequest body = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes no filter at all, unlike the tag list, so categories cannot be scoped by namespace
        /// through this signature.
        /// </summary>
        Task<HttpOperationResponse<ApiResponseCategoryGetListResponse>> CategoriesWithHttpMessagesAsync(Headers customHeaders = null, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Has a single parameterless read; IPublicConfig has the same shape and differs only in its
    /// response type and route.
    /// </summary>
    public interface IConfig
    {
        Task<HttpOperationResponse<ApiResponseConfigResponse>> GetWithHttpMessagesAsync(Headers customHeaders = null, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Device groups use Guid ids and the full list, create, read, update and delete set, with Get1
    /// as the single-item read.
    /// </summary>
    public interface IDeviceGroups
    {
        Task<HttpOperationResponse<ApiResponseDeviceGroupGetListResponse>> GetWithHttpMessagesAsync(Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseDeviceGroupCreateResponse>> PostWithHttpMessagesAsync(DeviceGroupCreateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseDeviceGroupGetResponse>> Get1WithHttpMessagesAsync(Guid id, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseDeviceGroupUpdateResponse>> PutWithHttpMessagesAsync(Guid id, DeviceGroupUpdateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> DeleteWithHttpMessagesAsync(Guid id, Headers customHeaders = null, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Devices follow the same five-call pattern as IDeviceGroups, plus a search call.
    /// </summary>
    public interface IDevices
    {
        Task<HttpOperationResponse<ApiResponseDeviceGetListResponse>> GetWithHttpMessagesAsync(Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseDeviceCreateResponse>> PostWithHttpMessagesAsync(DeviceCreateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseDeviceGetResponse>> Get1WithHttpMessagesAsync(Guid id, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseDeviceUpdateResponse>> PutWithHttpMessagesAsync(Guid id, DeviceUpdateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> DeleteWithHttpMessagesAsync(Guid id, Headers customHeaders = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// thingId is a required string and comes first; organizationId is optional, defaults to
        /// null, and both are sent as query parameters.
        /// </summary>
        Task<HttpOperationResponse<ApiResponseDeviceSearchResponse>> SearchWithHttpMessagesAsync(string thingId, Guid? organizationId = null, Headers customHeaders = null, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Namespaces reverse the Get and Get1 naming used by the other groups: here
    /// GetWithHttpMessagesAsync reads one namespace by Guid and Get1 returns the list.
    /// </summary>
    public interface INamespaces
    {
        Task<HttpOperationResponse<ApiResponseNamespaceGetResponse>> GetWithHttpMessagesAsync(Guid id, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseNamespaceUpdateResponse>> PutWithHttpMessagesAsync(Guid id, NamespaceUpdateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> DeleteWithHttpMessagesAsync(Guid id, Headers customHeaders = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Both filters are optional: organization is a nullable Guid and namespaceNames a list of
        /// names, and callers wanting the plain list pass neither.
        /// </summary>
        Task<HttpOperationResponse<ApiResponseNamespaceGetListResponse>> Get1WithHttpMessagesAsync(Guid? organization = null, IList<string> namespaceNames = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseNamespaceCreateResponse>> PostWithHttpMessagesAsync(NamespaceCreateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Organizations expose the standard list, create, read by Guid, update and delete calls.
    /// </summary>
    public interface IOrganizations
    {
        Task<HttpOperationResponse<ApiResponseOrganizationGetListResponse>> GetWithHttpMessagesAsync(Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseOrganizationCreateResponse>> PostWithHttpMessagesAsync(OrganizationCreateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseOrganizationGetResponse>> Get1WithHttpMessagesAsync(Guid id, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseOrganizationUpdateResponse>> PutWithHttpMessagesAsync(Guid id, OrganizationUpdateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> DeleteWithHttpMessagesAsync(Guid id, Headers customHeaders = null, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Permissions have no per-id calls; both the check and the accessible-asset calls take a
    /// request object instead of query parameters.
    /// </summary>
    public interface IPermissions
    {
        Task<HttpOperationResponse<ApiResponsePermissionGetListResponse>> GetWithHttpMessagesAsync(Headers customHeaders = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Although it only asks whether access is granted, it takes a request model as its input.
        /// </summary>
        Task<HttpOperationResponse<ApiResponsePermissionsCheckResponse>> CheckWithHttpMessagesAsync(PermissionsCheckRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseDescribeAccessibleAssetsResponse>> DescribeAccessibleAssetsWithHttpMessagesAsync(DescribeAccessibleAssetsRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// A single parameterless read, separate from IConfig, with its own response type.
    /// </summary>
    public interface IPublicConfig
    {
        Task<HttpOperationResponse<ApiResponsePublicConfigResponse>> GetWithHttpMessagesAsync(Headers customHeaders = null, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Roles have the same five calls and the same Get/Get1 naming as IOrganizations.
    /// </summary>
    public interface IRoles
    {
        Task<HttpOperationResponse<ApiResponseRoleGetListResponse>> GetWithHttpMessagesAsync(Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseRoleCreateResponse>> PostWithHttpMessagesAsync(RoleCreateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseRoleGetResponse>> Get1WithHttpMessagesAsync(Guid id, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseRoleUpdateResponse>> PutWithHttpMessagesAsync(Guid id, RoleUpdateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> DeleteWithHttpMessagesAsync(Guid id, Headers customHeaders = null, CancellationToken cancellationToken = default);
    }

    public interface ISeedOrganizations
    {
        /// <summary>
        /// There is no id parameter, so the call is keyed only by what the request model carries,
        /// and the same call serves both create and update.
        /// </summary>
        Task<HttpOperationResponse<ApiResponseCreateOrUpdateSeedOrganizationResponse>> CreateOrUpdateWithHttpMessagesAsync(CreateOrUpdateSeedOrganizationRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Same single create-or-update shape as ISeedOrganizations, for users.
    /// </summary>
    public interface ISeedUsers
    {
        Task<HttpOperationResponse<ApiResponseCreateOrUpdateSeedUserResponse>> CreateOrUpdateWithHttpMessagesAsync(CreateOrUpdateSeedUserRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Users have no read-by-id call: a single user is reached either as the current user or
    /// through the email search.
    /// </summary>
    public interface IUsers
    {
        Task<HttpOperationResponse<ApiResponseUserGetListResponse>> GetWithHttpMessagesAsync(Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseUserCreateResponse>> PostWithHttpMessagesAsync(UserCreateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns the same single-user response type as SearchWithHttpMessagesAsync, so code
        /// handling one result can handle the other.
        /// </summary>
        Task<HttpOperationResponse<ApiResponseUserGetResponse>> GetCurrentUserWithHttpMessagesAsync(Headers customHeaders = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// email is a required string, and the result is the single-user response type rather than
        /// the list type returned by GetWithHttpMessagesAsync.
        /// </summary>
        Task<HttpOperationResponse<ApiResponseUserGetResponse>> SearchWithHttpMessagesAsync(string email, Headers customHeaders = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Update and delete take a Guid id even though this interface has no call that reads one
        /// user by id.
        /// </summary>
        Task<HttpOperationResponse<ApiResponseUserUpdateResponse>> PutWithHttpMessagesAsync(Guid id, UserUpdateRequest model = null, Headers customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ApiResponseEmptySuccessResponse>> DeleteWithHttpMessagesAsync(Guid id, Headers customHeaders = null, CancellationToken cancellationToken = default);
    }
}
