/*
 * Builds the splash version text by filling the localized format with the entry assembly's major
 * number, minor number and full version.
 */
using System;
using System.Reflection;
using TelriRa.Localization;

namespace TelriRa.AutomationPortal.Splash
{
	internal class SplashViewModel
	{
		public string Version
		{
			get
			{
				Version version = Assembly.GetEntryAssembly().GetName().Version;
				return string.Format(ApplicationTexts.VersionStringFormat, version.Major, version.Minor, version);
			}
		}
	}
}
