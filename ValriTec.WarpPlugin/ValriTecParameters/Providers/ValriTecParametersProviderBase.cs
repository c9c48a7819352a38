/*
 * Loads parameter sets for one provider. The subclass supplies the file names and a reader that
 * returns each file's JSON text. GetParametersAsync walks those names in order and parses each one
 * into AzureParameters through GetParametersByName. It keeps only the first set for each Type. A
 * null from the reader is skipped silently, while blank text, JSON that cannot be parsed, or a
 * null parse is logged as an error and skipped. The logger is resolved only when something is
 * first logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Logging;
using Newtonsoft.Json;

namespace TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Providers
{
    internal abstract class ValriTecParametersProviderBase : IValriTecParametersProvider
    {
        /// <summary>
        /// Held as Lazy so building a provider does not create the logger; Value is first read on
        /// the first log call.
        /// </summary>
        private readonly Lazy<ILoggerFacade> _loggerLazy;
        public const string ResourceSuffix = ".parameters.json";
        private bool _isAvailable;

        protected ValriTecParametersProviderBase(Lazy<ILoggerFacade> loggerLazy)
        {
            _loggerLazy = loggerLazy;
        }

        /// <summary>
        /// Reads and writes _isAvailable; it stays false unless a subclass sets it.
        /// </summary>
        public bool Persistent
        {
            get => _isAvailable;
            protected set => _isAvailable = value;
        }

        /// <summary>
        ///     The name of the resource this instance is describing.
        /// </summary>
        protected abstract string ParametersFileName { get; }

        /// <summary>
        ///     Type describing this instance
        /// </summary>
        protected abstract string ParametersResourceName { get; }

        /// <summary>
        /// Explicit interface implementation, so it is callable only through
        /// IValriTecParametersProvider.
        /// </summary>
        async Task<IEnumerable<IValriTecParameters>> IValriTecParametersProvider.GetParametersAsync()
        {
            var returnValues = new List<IValriTecParameters>();

            // The order the subclass yields names in decides which set wins when two files share a
            // Type.
            foreach (var configurationName in GetParametersFilesInAssemblyBinariesPath())
            {
                // Files are fetched and parsed one at a time, each awaited before the next starts.
                var parameters = await GetParametersByName(configurationName);

                if (parameters == null)
                {
                    continue;
                }

                // The earlier set wins: if files A then B both parse to Type X, A is kept and B is
                // only logged.
                if (returnValues.Any(p => p.Type == parameters.Type))
                {
                    _loggerLazy.Value.Warning($"The provider of type [{parameters.Type}] has been overridden depending on prio by the config file [{configurationName}]", nameof(IValriTecParametersProvider), nameof(IValriTecParametersProvider.GetParametersAsync));
                    continue;
                }

                returnValues.Add(parameters);
            }
            // The count is taken after duplicates were dropped.
            _loggerLazy.Value.Debug($"Found {returnValues.Count} parameters found for {ParametersFileName}", nameof(IValriTecParametersProvider), nameof(IValriTecParametersProvider.GetParametersAsync));
            return returnValues;
        }

        /// <summary>
        ///     An enumerable of configuration names one can fetch the results
        /// </summary>
        protected abstract IEnumerable<string> GetParametersFilesInAssemblyBinariesPath();

        /// <summary>
        ///     Get the resource value based on its path/name
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns>The JSON, or null for a file that is skipped (a placeholder).</returns>
        protected abstract Task<string> GetParametersFileAsync(string resourceName);

        /// <summary>
        /// Returns null for every failure path, which the caller treats as skip this file.
        /// </summary>
        private async Task<IValriTecParameters> GetParametersByName(string resourceName)
        {
            _loggerLazy.Value.Debug($"Trying to fetch resource of provider {ParametersFileName} of type {ParametersResourceName} with identifier [{resourceName}]", nameof(ValriTecParametersProviderBase), nameof(GetParametersByName));
            var result = await GetParametersFileAsync(resourceName);
            // Null means the subclass chose to skip the file, so nothing is logged; blank text
            // below is treated as an error.
            if (result == null)
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(result))
            {
                _loggerLazy.Value.Error($"Please see error statements above this one for further information. No JSON string was found for the instance name [{resourceName}]", nameof(ValriTecParametersProviderBase), nameof(GetParametersByName));
                return null;
            }
            try
            {
                // Always deserializes into the concrete AzureParameters, whatever the subclass;
                // JSON of the literal null gives null here.
                var returnParameters = JsonConvert.DeserializeObject<AzureParameters>(result);

                if (returnParameters == null)
                {
                    _loggerLazy.Value.Error($"A types Parameter could not be parsed as an instance of {nameof(IValriTecParameters)} for the instance name [{resourceName}]", nameof(ValriTecParametersProviderBase), nameof(GetParametersByName));
                }
                else
                {
                    _loggerLazy.Value.Debug($"The {nameof(IValriTecParameters)} of type [{returnParameters.Type}] has been created based on the source from the provider [{ParametersFileName}]", nameof(ValriTecParametersProviderBase), nameof(GetParametersByName));
                }

                return returnParameters;
            }
            catch (Exception e)
            {
                // Parse exceptions are logged with the exception and turned into null rather than
                // stopping the loop.
                _loggerLazy.Value.Error($"A types Parameter could not be parsed as an instance of {nameof(IValriTecParameters)} for the instance name [{resourceName}]", e, nameof(ValriTecParametersProviderBase), nameof(GetParametersByName));
                return null;
            }
        }
    }
}
