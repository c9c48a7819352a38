namespace Valvilio.AdminCenter.Client
{
    using Microsoft.Rest;
    using Models;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for Namespaces.
    /// </summary>
    public static class NamespacesExtensions
    {
            /// <summary>
            /// Get a namespace.
            /// </summary>
            /// <remarks>
            /// Requires Admin role membership of namespace or owning organization.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Unique ID of namespace.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<Valvilio.AdminCenter.Client.Models.ApiResponseNamespaceGetResponse> GetAsync(this INamespaces operations, System.Guid id, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The wrapper is disposed as soon as the body is taken, which releases the HTTP
                // request and response it holds; status code and headers are dropped, so callers
                // needing them use GetWithHttpMessagesAsync directly. Null is passed for custom
                // headers, and ConfigureAwait(false) keeps the continuation off the caller's
                // synchronization context.
                using (var _result = await operations.GetWithHttpMessagesAsync(id, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is read inside the using block, before the wrapper is disposed.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Update the details of a namespace.
            /// </summary>
            /// <remarks>
            /// Requires Admin role membership of namespace or owning organization. Can only change
            /// namespace name or description.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Unique ID of namespace.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<Valvilio.AdminCenter.Client.Models.ApiResponseNamespaceUpdateResponse> PutAsync(this INamespaces operations, System.Guid id, Valvilio.AdminCenter.Client.Models.NamespaceUpdateRequest model = default(Valvilio.AdminCenter.Client.Models.NamespaceUpdateRequest), CancellationToken cancellationToken = default(CancellationToken))
            {
                // When model is left at its default of null, that null is passed through unchanged
                // to PutWithHttpMessagesAsync. Disposal and header handling match GetAsync.
                using (var _result = await operations.PutWithHttpMessagesAsync(id, model, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <summary>
            /// Delete a namespace.
            /// </summary>
            /// <remarks>
            /// Requires Admin role membership of namespace or owning organization.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Unique ID of namespace.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<Valvilio.AdminCenter.Client.Models.ApiResponseEmptySuccessResponse> DeleteAsync(this INamespaces operations, System.Guid id, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Only the deserialized success body survives; the raw response is disposed with
                // the wrapper.
                using (var _result = await operations.DeleteWithHttpMessagesAsync(id, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <summary>
            /// List namespaces in which the user has access.
            /// </summary>
            /// <remarks>
            /// Results can be narrowed to those namespaces within a particular organization
            /// returned, or to a set of namespace names.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='organization'>
            /// Unique ID of owning organization of namespace.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<Valvilio.AdminCenter.Client.Models.ApiResponseNamespaceGetListResponse> Get1Async(this INamespaces operations, System.Guid? organization = default(System.Guid?), IList<string> namespaceNames = default(IList<string>), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Both filters are optional: a null organization or a null namespaceNames list is
                // passed through as-is, leaving the narrowing to Get1WithHttpMessagesAsync.
                using (var _result = await operations.Get1WithHttpMessagesAsync(organization, namespaceNames, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is read while the wrapper is still alive.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Create a new namespace within an organization.
            /// </summary>
            /// <remarks>
            /// The namespace name must be unique to the organization.<br/>Requires Admin role
            /// membership of the organization.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<Valvilio.AdminCenter.Client.Models.ApiResponseNamespaceCreateResponse> PostAsync(this INamespaces operations, Valvilio.AdminCenter.Client.Models.NamespaceCreateRequest model = default(Valvilio.AdminCenter.Client.Models.NamespaceCreateRequest), CancellationToken cancellationToken = default(CancellationToken))
            {
                // A null model, the default, reaches PostWithHttpMessagesAsync unchanged. Disposal
                // and header handling match GetAsync.
                using (var _result = await operations.PostWithHttpMessagesAsync(model, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

    }
}
