/*
 * Handles downloads started in the embedded web view: it asks the user to confirm, picks where to
 * save, and tracks each download while the package service installs it. WebCore handlers are
 * hooked once the dispatcher is idle after construction and unhooked on dispose. OnDownload
 * decides whether and where a file is saved. OnDownloadBegin adds a progress entry to
 * PackageDownloads, awaits the install, then removes the entry whether the install succeeds or
 * fails. A URL is matched to a store package by its content download URI. KnownFolder supplies the
 * preferred save folder.
 */
using Awesomium.Core;
using TelriRa.AutomationPortal.Packages;
using TelriRa.Common.Mvvm;
using MEFedMVVM.ViewModelLocator;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace TelriRa.AutomationPortal.MainToolbar.Private.ViewModels
{
	[ExportViewModel("StoreViewModel")]
	internal class StoreViewModel : ViewModelBase
	{
		#region Fields

		readonly Lazy<IPackageService> m_PackageServiceLazy;
		readonly IStoreService m_StoreService;
		readonly IStorePackagesService m_StorePackagesService;

		#endregion

		#region Constructors

		[ImportingConstructor]
		public StoreViewModel(Lazy<IPackageService> packageServiceLazy, IStoreService storeService, IStorePackagesService storePackagesService)
		{
			m_StoreService = storeService;
			m_StorePackagesService = storePackagesService;
			m_PackageServiceLazy = packageServiceLazy;
			PackageDownloads = new ObservableCollection<PackageDownload>();
			// Subscribing is queued at idle priority rather than done here, so the WebCore
			// handlers attach only after pending dispatcher work has run.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(Initialize));
			// BrowserUrl is read straight from the store service, so a DESIGN_MODE change there is
			// re-raised as a BrowserUrl change for bindings.
			m_StoreService.PropertyChanged += (sender, args) => { if (args.PropertyName == "DESIGN_MODE") { FirePropertyChanged(() => BrowserUrl); } };
		}

		#endregion

		#region Properties

		public ObservableCollection<PackageDownload> PackageDownloads { get; private set; }

		public string BrowserUrl { get { return m_StoreService.BrowserUrl; } }
		/// <summary>
		/// Computed on each read and never stored, so every Add or Remove on PackageDownloads must
		/// be followed by a HasDownloads change notification, as OnDownloadBegin does.
		/// </summary>
		public bool HasDownloads { get { return PackageDownloads.Any(); } }

		#endregion

		/// <inheritdoc/>
		protected override void OnDispose()
		{
			WebCore.Download -= OnDownload;
			WebCore.DownloadBegin -= OnDownloadBegin;

			base.OnDispose();
		}

		void Initialize()
		{
			WebCore.Download += OnDownload;
			WebCore.DownloadBegin += OnDownloadBegin;
		}

		void OnDownload(object sender, DownloadEventArgs e)
		{
			// Only URLs on one fixed host, or starting with the store integration base URL
			// (case-insensitive), are handled here. Other downloads are left untouched.
			if (e.Url.AbsoluteUri.Contains("pcm.telrira.com") || e.Url.AbsoluteUri.StartsWith(m_StoreService.StoreIntegrationLayerBaseUrl, StringComparison.OrdinalIgnoreCase))
			{
				// Waits for the store package list. package stays null when no content URI
				// matches, which changes only the prompt wording and the save folder.
				var package = m_StorePackagesService.StorePackages.Result.FirstOrDefault(p => p.ContentDownloadUri == e.Url.ToString());
				var isHtml = e.SuggestedFileName.EndsWith(".html", StringComparison.InvariantCultureIgnoreCase);

				var message = string.Format(Properties.Resources.PackageDownloadStartedAsk, isHtml ? Properties.Resources.OpenInExternalBrowser : Properties.Resources.Download);
				if (package != null) { message = string.Format(Properties.Resources.PackageDownloadStartedAskItem, package.Name, isHtml ? Properties.Resources.OpenInExternalBrowser : Properties.Resources.Download); }
				// Invoke runs the modal dialog on the UI thread and waits for the answer. Cancel
				// aborts the download.
				if (Application.Current.Dispatcher.Invoke(() => MessageBox.Show(Application.Current.MainWindow, message, Properties.Resources.MessageBoxHeaderInformation, MessageBoxButton.OKCancel, MessageBoxImage.Question)) == MessageBoxResult.Cancel) { e.Cancel = true; }
				else
				{
					var fileName = Path.GetFileName(e.SuggestedFileName);
					// GetFileName strips directories, so "a/b/setup.exe" becomes "setup.exe". An
					// empty name, "." or ".." names no file and cancels the download. Matched HTML
					// goes to the package's local path. Everything else goes to the known folder,
					// falling back to that path when it is null.
					if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..") { e.Cancel = true; }
					else if (package != null && isHtml) { e.SelectedFile = Path.Combine(m_PackageServiceLazy.Value.GetLocalPackagePath(e.Url), fileName); }
					else { e.SelectedFile = Path.Combine(KnownFolder.Downloads ?? m_PackageServiceLazy.Value.GetLocalPackagePath(e.Url), fileName); }
				}

				// Set for every matching URL, whether the download was cancelled or accepted.
				e.Handled = true;
			}
		}

		private async void OnDownloadBegin(object sender, DownloadBeginEventArgs e)
		{
			var package = m_StorePackagesService.StorePackages.Result.FirstOrDefault(p => p.ContentDownloadUri == e.Info.Url.ToString());
			// The entry starts at 0 of 0, named "N/A" when no store package matches.
			var progress = new PackageDownload { Name = package != null ? package.Name : "N/A", ProgressMax = 0, ProgressValue = 0 };
			AwesomiumPackageDownload packageDownload = new AwesomiumPackageDownload(e.Info)
			{
				ProgressReporter = progress,
			};

			PackageDownloads.Add(progress);
			Application.Current.Dispatcher.Invoke(() => FirePropertyChanged(() => HasDownloads));
			try
			{
				// Because of ConfigureAwait(false), the code after this await may run off the UI
				// thread. This is why each later collection change and notification goes through
				// the dispatcher.
				await m_PackageServiceLazy.Value.InstallPackageAsync(packageDownload).ConfigureAwait(false);
				Application.Current.Dispatcher.Invoke(() => PackageDownloads.Remove(progress));
				Application.Current.Dispatcher.Invoke(() => FirePropertyChanged(() => HasDownloads));
			}
			catch (Exception)
			{
				// Any install failure is reported as the store being unavailable. The entry is
				// then removed just as on success.
				Application.Current.Dispatcher.Invoke(() => MessageBox.Show(Application.Current.MainWindow, Properties.Resources.PackageDownloadStoreUnavailable, Properties.Resources.MessageBoxHeaderError, MessageBoxButton.OK, MessageBoxImage.Error));
				Application.Current.Dispatcher.Invoke(() => PackageDownloads.Remove(progress));
				Application.Current.Dispatcher.Invoke(() => FirePropertyChanged(() => HasDownloads));
			}
		}
	}

	#region KnownFolder

	/// <remarks>Use this class instead of the Environment.SpecialFolder enum. In Windows 7 the .NET enum just doesn't
	/// contain enough values.</remarks>
	public static class KnownFolder
	{
		private static readonly Guid DownloadsFolderId = new Guid("374DE290-123F-4565-9164-39C4925E467B");

		/// <summary>
		/// Queries the shell on every read. The returned status is ignored, so a failed lookup
		/// yields whatever path was written out, typically null.
		/// </summary>
		public static string Downloads
		{
			get
			{
				string path;
				SHGetKnownFolderPath(DownloadsFolderId, 0, IntPtr.Zero, out path);
				return path;
			}
		}

		/// <summary>
		/// The Unicode charset lets the wide-character path come back as a managed string.
		/// </summary>
		[DllImport("shell32.dll", EntryPoint = "SHGetKnownFolderPath", CharSet = CharSet.Unicode)]
		private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out string pszPath);
	}

	#endregion
}
