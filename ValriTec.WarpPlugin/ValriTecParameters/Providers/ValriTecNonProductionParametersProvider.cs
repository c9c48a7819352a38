/*
 * Supplies parameters from the file system for non-production use. It exports itself as an
 * IValriTecParametersProvider, passes the logger to the base class and marks itself
 * non-persistent. It looks for a local JSON file beside the plugin assembly and reads file text
 * through the injected file service.
 */
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.CommonSystemServices.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Providers
{
	[Export(typeof(IValriTecParametersProvider))]
	internal sealed class ValriTecNonProductionParametersProvider : ValriTecParametersProviderBase
	{
		private readonly Lazy<IDirectoryService> _directoryService;
		private readonly Lazy<IFileService> _fileService;

		private readonly Lazy<ILoggerFacade> _logger;

		[ImportingConstructor]
		public ValriTecNonProductionParametersProvider(
			Lazy<IDirectoryService> directoryService,
			Lazy<IFileService> fileService,
			Lazy<ILoggerFacade> logger)
			: base(logger)
		{
			_directoryService = directoryService;
			Persistent = false;
			_fileService = fileService;
			_logger = logger;
		}

		protected override string ParametersFileName => "valritecparameters.nonprod.json";

		protected override string ParametersResourceName => "ValriTec.WarpPlugin.ValriTecParameters.Providers.valritecparameters.nonprod.json";

		protected override IEnumerable<string> GetParametersFilesInAssemblyBinariesPath()
		{
			// This is set before the try so the catch message can still name the path; it stays
			// empty if GetDirectoryName throws.
			var assemblyFilePath = string.Empty;
			try
			{
				assemblyFilePath = Path.GetDirectoryName(GetType().Assembly.Location);

				// Only the top directory is searched for one exact name, so there is at most one
				// match. ToList runs the enumeration inside the try, so I/O errors reach the catch
				// below.
				var jsonFiles = _directoryService.Value.EnumerateFiles(assemblyFilePath, "valritecparameters.local.json", SearchOption.TopDirectoryOnly).ToList();

				// A missing file only logs a warning, and the empty list is still returned.
				if (!jsonFiles.Any())
				{
					_logger.Value.Warning(
						$"Local parameters file not found in the binaries path '{assemblyFilePath}'. Only non-local provides will be in use.",
						nameof(ValriTecNonProductionParametersProvider),
						"c68ce732-ead7-4ba0-9086-37d5f7a76582");
				}

				return jsonFiles;
			}
			catch (Exception ex)
			{
				_logger.Value.Error(
					$"Error when trying to get non-production parameters in the path {assemblyFilePath}",
					ex,
					nameof(ValriTecNonProductionParametersProvider),
					"c68ce732-ead7-4ba0-9086-37d5f7a76582");
				// Any exception becomes an empty sequence rather than propagating to the caller.
				return Enumerable.Empty<string>();
			}
		}

		protected override async Task<string> GetParametersFileAsync(string fileName)
		{
			// The whole file is returned as-is. Unlike the production provider, there is no
			// placeholder check here.
			return await _fileService.Value.ReadTextAsync(fileName);
		}
	}
}
