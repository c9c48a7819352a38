/*
 * Exposes three configured values, a devices folder and two SmartStore URLs, through
 * IApplicationSettingsService, reading each from Settings.Default on every get.
 */
namespace TelriRa.AutomationPortal.ApplicationSettings.Services
{
	using TelriRa.AutomationPortal.ApplicationSettings;
	using TelriRa.AutomationPortal.Properties;
	using System.ComponentModel.Composition;

	/// <summary>
	/// Exported to MEF under the interface contract so consumers import it rather than construct
	/// it.
	/// </summary>
	[Export(typeof(IApplicationSettingsService))]
	internal class ApplicationSettingsService : IApplicationSettingsService
	{
		public string WarpDevicesFolder
		{
			get
			{
				return Settings.Default.WarpDevicesFolder;
			}
		}

		public string SmartStoreIntegrationLayerBaseUrl
		{
			get
			{
				return Settings.Default.SmartStoreIntegrationLayerBaseUrl;
			}
		}

		public string SmartStoreHomePageUrl
		{
			get
			{
				return Settings.Default.SmartStoreHomePageUrl;
			}
		}
	}
}
