/*
 * Production counterpart exported under the same interface and marked persistent. It lists and
 * reads embedded manifest resources instead of disk files, and it reports a resource containing
 * the placeholder marker as absent.
 */
using TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Services;
using TelriRa.AutomationPortal.Api.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Providers
{
	[Export(typeof(IValriTecParametersProvider))]
	internal sealed class ValriTecProductionParametersProvider : ValriTecParametersProviderBase
	{
		/// <summary>
		/// This is an exact substring match including the single space, so "\"placeholder\":true"
		/// would not be detected.
		/// </summary>
		internal const string PlaceholderTrueString = "\"placeholder\": true";
		private readonly Lazy<IAssemblyManifestResourceService> assemblyManifestResourceService;

		[ImportingConstructor]
		public ValriTecProductionParametersProvider(
			Lazy<IAssemblyManifestResourceService> assemblyManifestResourceService,
			Lazy<ILoggerFacade> logger)
			: base(logger)
		{
			this.assemblyManifestResourceService = assemblyManifestResourceService;
			Persistent = true;
		}

		protected override string ParametersFileName => "ValriTec.WarpPlugin.ValriTecParameters.Providers.valritecparameters.json";

		protected override string ParametersResourceName => "ValriTec.WarpPlugin.ValriTecParameters.Providers.valritecparameters.json";

		protected override IEnumerable<string> GetParametersFilesInAssemblyBinariesPath()
		{
			// The resource names come from the resource service, which is queried with this
			// class's name.
			return assemblyManifestResourceService.Value.GetResourceNames(nameof(ValriTecProductionParametersProvider));
		}

		protected override async Task<string> GetParametersFileAsync(string fileName)
		{
			var json = await assemblyManifestResourceService.Value.GetResourceAsync(fileName);

			// A null resource passes through unchanged. A placeholder also returns null, so the
			// caller sees both the same way.
			if (json != null && json.Contains(PlaceholderTrueString))
			{
				return null;
			}

			return json;
		}
	}
}
