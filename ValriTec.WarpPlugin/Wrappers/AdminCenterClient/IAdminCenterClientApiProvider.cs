/*
 * Provides an API client of covariant type T for an API URI.
 */
using System;

namespace TelriRa.ValriTec.WarpPlugin.Wrappers.AdminCenterClient
{
    public interface IAdminCenterClientApiProvider<out T>
    {
        T Provide(Uri apiUri);
    }
}
