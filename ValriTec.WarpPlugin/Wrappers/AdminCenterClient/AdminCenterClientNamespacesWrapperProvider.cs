/*
 * Exports a MEF provider that builds a new namespaces wrapper for whichever API URI the caller
 * passes to each Provide call.
 */
using System;
using System.ComponentModel.Composition;

namespace TelriRa.ValriTec.WarpPlugin.Wrappers.AdminCenterClient
{
  #region Default implementation

  [Export(typeof(IAdminCenterClientApiProvider<IAdminCenterClientNamespacesWrapper>))]
  internal class AdminCenterClientNamespacesWrapperProvider : IAdminCenterClientApiProvider<IAdminCenterClientNamespacesWrapper>
  {
    public IAdminCenterClientNamespacesWrapper Provide(Uri apiUri) => new AdminCenterClientNamespacesWrapper(apiUri);
  }

  #endregion
}
