/*
 * Looks up ValriTec parameter sets for a cloud device by their type string, from a list held in
 * memory that is built once by merging the sets from a persistent provider with those from a
 * non-persistent one. GetBaseUri and GetApiUri read the device's parameters type and resolve it
 * through GetParameters. GetParameters logs an error and returns default while the list is null or
 * has no match. UpdatePersistedParametersAsync fills the list, and once it is set, even to an
 * empty list after a failure, it is not rebuilt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Providers;
using TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Services;
using TelriRa.ValriTec.WarpPlugin.Device;
using TelriRa.ValriTec.WarpPlugin.Workspace;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Logging;
using static System.FormattableString;

namespace TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Services;

[Export(typeof(IValriTecParametersService))]
[Export(typeof(IPortalApplicationLifecycleHandler))]
internal sealed partial class ValriTecParametersService : IValriTecParametersService, IPortalApplicationLifecycleHandler
{
    /// <summary>
    /// Only the first persistent provider and the first non-persistent provider are read; if either
    /// is absent, First throws and the list ends up empty.
    /// </summary>
    private readonly IEnumerable<Lazy<IValriTecParametersProvider>> _providers;

    private readonly Lazy<ILoggerFacade> _logger;

    /// <summary>
    /// Null means not yet loaded.
    /// </summary>
    private List<IValriTecParameters>? _persistedParameters;

    [ImportingConstructor]
    public ValriTecParametersService([ImportMany] IEnumerable<Lazy<IValriTecParametersProvider>> providers, Lazy<ILoggerFacade> logger)
    {
        _providers = providers;
        _logger = logger;
    }

    Uri? IValriTecParametersService.GetBaseUri(ICloudPortalObject cloudPortalObject)
    {
        // A null object, or a device that is not a CloudDevice, yields null.
        if (cloudPortalObject?.Device is not CloudDevice cloudDevice)
            return null;

        var parameters = ((IValriTecParametersService)this).GetParameters<IValriTecParameters>(cloudDevice.ValriTecParametersType);

        return parameters?.BaseUri;
    }

    Uri? IValriTecParametersService.GetApiUri(ICloudPortalObject cloudPortalObject)
    {
        if (cloudPortalObject?.Device is not CloudDevice cloudDevice)
            return null;

        var parameters = ((IValriTecParametersService)this).GetParameters<IValriTecParameters>(cloudDevice.ValriTecParametersType);

        return parameters?.ApiUri;
    }

    T IValriTecParametersService.GetParameters<T>(string valriTecParametersType)
    {
        // A match needs both the type string and the runtime type T. The first hit wins, so merged
        // calculated entries shadow persisted ones of the same type.
        var parameters = _persistedParameters?.FirstOrDefault(parameters => parameters.Type == valriTecParametersType && parameters is T);
        if (parameters != null)
            return (T)parameters;

        _logger.Value.Error(Invariant($"Unable to find matching parameters by type {valriTecParametersType} and {typeof(T)}"), Category, Source);

        return default!;
    }

    private async Task UpdatePersistedParametersAsync()
    {
        // This guard makes the build run at most once.
        if (_persistedParameters != null)
            return;

        _logger.Value.Info("Updating persisted valritec parameters.", Category, Source);

        try
        {
            var persistedParameters = await _providers.First(provider => provider.Value.Persistent).Value.GetParametersAsync();
            _persistedParameters = MergeParameters(persistedParameters, await _providers.First(provider => provider.Value.Persistent == false).Value.GetParametersAsync()).ToList();

            LogPersistedParameters();
        }
        catch (Exception exception)
        {
            _logger.Value.Error("Unable to get persisted acrio plus parameters.", exception, Category, Source);
            // An empty list instead of null stops later calls from retrying the load.
            _persistedParameters = new List<IValriTecParameters>();
        }
    }

    /// <summary>
    /// Calculated entries come first, and persisted ones are added only for types not yet present:
    /// calculated {A} with persisted {A, B} gives {A calculated, B}. Empty calculated input returns
    /// persisted unchanged.
    /// </summary>
    private static IEnumerable<IValriTecParameters> MergeParameters(IEnumerable<IValriTecParameters> persisted, IEnumerable<IValriTecParameters> calculated)
    {
        var list = calculated.ToList();
        if (list.Any() == false)
            return persisted;

        foreach (var parameter in persisted)
        {
            var target = parameter;

            if (list.All(old => old.Type != target.Type))
                list.Add(target);
        }

        return list;
    }

    private void LogPersistedParameters()
    {
        var builder = new StringBuilder("Persisted ValriTec parameters: \r\n");
        foreach (var parameter in _persistedParameters!.Select(parameter => parameter.Type))
            builder.AppendLine(parameter);

        _logger.Value.Info(builder.ToString(), Category, Source);
    }

    Task IPortalApplicationLifecycleHandler.OnShutdown() => Task.CompletedTask;
}
