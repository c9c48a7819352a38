using Microsoft.Rest;
using Valvilio.AdminCenter.Client.Models;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Valvilio.AdminCenter.Client
{
    /// <summary>
    /// Extension methods for Devices.
    /// </summary>
    public static class DevicesExtensions
    {
            /// <summary>
            /// Gets a list of devices for the organization.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<ApiResponseDeviceGetListResponse> GetAsync(this IDevices operations, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Passing null for the custom headers sends the request with no extra headers.
                // ConfigureAwait(false) lets the continuation run without returning to the
                // caller's synchronization context, which might be blocked waiting on this task.
                using (HttpOperationResponse<ApiResponseDeviceGetListResponse> _result = await operations.GetWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized body leaves this method; the status code and response
                    // headers are dropped, so callers that need them must call
                    // GetWithHttpMessagesAsync directly. Disposing the wrapper releases its HTTP
                    // request and response messages, not the returned body object.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Create a device for the organization.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='model'>
            /// The device information to add.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<ApiResponseDeviceCreateResponse> PostAsync(this IDevices operations, DeviceCreateRequest model = default(DeviceCreateRequest), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Same pattern as GetAsync: no custom headers, body kept, wrapper disposed; a null
                // model is forwarded unchanged.
                using (HttpOperationResponse<ApiResponseDeviceCreateResponse> _result = await operations.PostWithHttpMessagesAsync(model, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <summary>
            /// Retrieve a device by device ID.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Device identifier (client generated GUID).
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<ApiResponseDeviceGetResponse> Get1Async(this IDevices operations, Guid id, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Same pattern as GetAsync, with the client-generated id forwarded unchanged.
                using (HttpOperationResponse<ApiResponseDeviceGetResponse> _result = await operations.Get1WithHttpMessagesAsync(id, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <summary>
            /// Update a device by device ID.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Device identifier (client generated GUID).
            /// </param>
            /// <param name='model'>
            /// The device information to update.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<ApiResponseDeviceUpdateResponse> PutAsync(this IDevices operations, Guid id, DeviceUpdateRequest model = default(DeviceUpdateRequest), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The id selects the device and model carries the new values; model defaults to
                // null and is passed on as is.
                using (HttpOperationResponse<ApiResponseDeviceUpdateResponse> _result = await operations.PutWithHttpMessagesAsync(id, model, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <summary>
            /// Delete a device by device ID.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Device identifier (client generated GUID).
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<ApiResponseEmptySuccessResponse> DeleteAsync(this IDevices operations, Guid id, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The body type carries no device data, so reaching this return only tells the
                // caller that the delete call did not throw.
                using (HttpOperationResponse<ApiResponseEmptySuccessResponse> _result = await operations.DeleteWithHttpMessagesAsync(id, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <summary>
            /// Search a device by thing ID.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='thingId'>
            /// The thing ID
            /// </param>
            /// <param name='organizationId'>
            /// Organization Identifier (client generated GUID).
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<ApiResponseDeviceSearchResponse> SearchAsync(this IDevices operations, string thingId = default(string), Guid? organizationId = default(Guid?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Both thingId and organizationId default to null and are forwarded unchanged; how
                // an absent filter is handled is left to SearchWithHttpMessagesAsync.
                using (HttpOperationResponse<ApiResponseDeviceSearchResponse> _result = await operations.SearchWithHttpMessagesAsync(thingId, organizationId, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }
    }
}
