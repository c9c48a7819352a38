/*
 * Exported through MEF, this provider builds a new organizations wrapper for the given API URI on
 * every Provide call.
 */
using System;
using System.ComponentModel.Composition;

namespace TelriRa.ValriTec.WarpPlugin.Wrappers.AdminCenterClient
{
    [Export(typeof(IAdminCenterClientApiProvider<IAdminCenterClientOrganizationsWrapper>))]
    internal class AdminCenterClientOrganizationsWrapperProvider : IAdminCenterClientApiProvider<IAdminCenterClientOrganizationsWrapper>
    {
        public IAdminCenterClientOrganizationsWrapper Provide(Uri apiUri)
        {
            return new AdminCenterClientOrganizationsWrapper(apiUri);
        }
    }
}
