/*
 * Refreshes the persisted cloud parameters at portal startup by routing the lifecycle hook to
 * UpdatePersistedParametersAsync.
 */
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Interfaces;

namespace TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Services;

internal sealed partial class ValriTecParametersService
{
    private const string Category = nameof(ValriTecParametersService);

    private const string Source = "ValriTecParameters";

    /// <summary>
    /// Implemented explicitly, so it is callable only through the interface.
    /// </summary>
    Task IPortalApplicationLifecycleHandler.OnStartup() => UpdatePersistedParametersAsync();
}
