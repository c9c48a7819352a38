/*
 * Gives IUsers short async calls that each await the matching WithHttpMessagesAsync operation,
 * passing null in the argument before the cancellation token, and then return only the
 * deserialized body. A using block disposes the HTTP result once Body is read, so callers never
 * see status codes or headers. The wrappers add no logic of their own: arguments and the token
 * pass straight through, and any exception from the underlying call propagates unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using Valvilio.AdminCenter.Client.Models;

namespace Valvilio.AdminCenter.Client
{
    public static class UsersExtensions
    {
    
        /// <summary>
        /// Fetches the user list; the only argument besides the operations object is the token.
        /// </summary>
        public static async Task<Valvilio.AdminCenter.Client.Models.ApiResponseUserGetListResponse> GetAsync(this IUsers operations, CancellationToken cancellationToken  = default(CancellationToken))
        {
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context, which avoids deadlocks when a caller blocks on the returned task.
            using (var _result = await operations.GetWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false))
            {
                return _result.Body;
            }
        }

        /// <summary>
        /// The model defaults to null and is forwarded as is; nothing here checks it or calls its
        /// Validate.
        /// </summary>
        public static async Task<Valvilio.AdminCenter.Client.Models.ApiResponseUserCreateResponse> PostAsync(this IUsers operations, UserCreateRequest model = default(UserCreateRequest), CancellationToken cancellationToken  = default(CancellationToken))
        {
            using (var _result = await operations.PostWithHttpMessagesAsync(model, null, cancellationToken).ConfigureAwait(false))
            {
                return _result.Body;
            }
        }

        public static async Task<Valvilio.AdminCenter.Client.Models.ApiResponseUserGetResponse> GetCurrentUserAsync(this IUsers operations, CancellationToken cancellationToken  = default(CancellationToken))
        {
            using (var _result = await operations.GetCurrentUserWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false))
            {
                return _result.Body;
            }
        }

        /// <summary>
        /// The email is forwarded without checks, so null or empty values reach the operation
        /// unchanged.
        /// </summary>
        public static async Task<Valvilio.AdminCenter.Client.Models.ApiResponseUserGetResponse> SearchAsync(this IUsers operations, string email, CancellationToken cancellationToken  = default(CancellationToken))
        {
            using (var _result = await operations.SearchWithHttpMessagesAsync(email, null, cancellationToken).ConfigureAwait(false))
            {
                return _result.Body;
            }
        }

        /// <summary>
        /// Sends the id and the update model; a null model is forwarded as is.
        /// </summary>
        public static async Task<Valvilio.AdminCenter.Client.Models.ApiResponseUserUpdateResponse> PutAsync(this IUsers operations, Guid id, UserUpdateRequest model = default(UserUpdateRequest), CancellationToken cancellationToken  = default(CancellationToken))
        {
            using (var _result = await operations.PutWithHttpMessagesAsync(id, model, null, cancellationToken).ConfigureAwait(false))
            {
                return _result.Body;
            }
        }

        /// <summary>
        /// Only the id is forwarded; the result is the shared empty-success envelope type.
        /// </summary>
        public static async Task<Valvilio.AdminCenter.Client.Models.ApiResponseEmptySuccessResponse> DeleteAsync(this IUsers operations, Guid id, CancellationToken cancellationToken  = default(CancellationToken))
        {
            using (var _result = await operations.DeleteWithHttpMessagesAsync(id, null, cancellationToken).ConfigureAwait(false))
            {
                return _result.Body;
            }
        }
    }
}
