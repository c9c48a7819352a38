/*
 * Starts the WPF application by building a MEF composition container, the Prism shell and its
 * regions. The catalog is built from a fixed set of assemblies plus every assembly found in the
 * configured plugin folder. The container is wrapped in a MEFedMVVM export provider. The same
 * container is handed to MEFedMVVM and Cinch, which locate views and view models through it.
 * Services registered in ConfigureContainer, including a part composer that composes objects into
 * this container, are then available to the shell and plugins.
 */
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Prism.Regions;

using TelriRa.AutomationPortal.Api.Data;
using TelriRa.Common.Composition;
using TelriRa.CommonSystemServices.IO;
using TelriRa.Logging;

using Cinch;

using MEFedMVVM.ViewModelLocator;

using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.Regions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Reflection;
using System.Windows;

namespace TelriRa.AutomationPortal
{
	[CLSCompliant(false)]
	public class AppBootstrapper : MefBootstrapper, IComposer, IContainerProvider, IDisposable
	{
		/// <summary>
		/// Several of these types can live in the same assembly, so callers apply Distinct to avoid
		/// cataloguing one assembly twice.
		/// </summary>
		private IEnumerable<Assembly> AssembliesWithViewsAndViewModels
		{
			get
			{
				return new Assembly[]
				{
                    Assembly.GetExecutingAssembly(),
					typeof(IPortalObject).Assembly,
                    typeof(IDevicePortalObject).Assembly,
                    typeof(IPartComposer).Assembly,
					typeof(IFileService).Assembly,
                    typeof(CinchBootStrapper).Assembly,
                    typeof(IFolderBrowserService).Assembly,
					typeof(ViewModelLocator).Assembly,
                    typeof(DockSite).Assembly,
                    typeof(DockSiteRegionAdapter).Assembly,
                    typeof(MefDockSiteRegionAdapter).Assembly,
                };
			}
		}

		private CompositionContainer sl;

		protected override DependencyObject CreateShell()
		{
			// This runs before the shell is resolved so that MEFedMVVM composes through this
			// container when the shell's views and view models are created.
			LocatorBootstrapper.ApplyComposer(this);
			CinchBootStrapper.Initialise(AssembliesWithViewsAndViewModels);

			return this.Container.GetExportedValue<Shell>();
		}

		protected override void InitializeShell()
		{
			base.InitializeShell();

			Application.Current.MainWindow = (Window)base.Shell;
			Application.Current.MainWindow.WindowState = WindowState.Normal;
			Application.Current.MainWindow.Left = int.MaxValue;
			Application.Current.MainWindow.Show();
		}

		public ComposablePartCatalog InitializeContainer()
		{
			return this.AggregateCatalog;
		}

		public IEnumerable<ExportProvider> GetCustomExportProviders()
		{
			// Returning null means no extra export providers are supplied beyond the container
			// itself.
			return null;
		}

		protected override void ConfigureAggregateCatalog()
		{
			foreach (Assembly asm in this.AssembliesWithViewsAndViewModels.Distinct())
			{
				this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(asm));
			}

			// The plugin path comes from application settings, and DirectoryCatalog loads the
			// assemblies found there alongside the fixed set above.
			string path = Properties.Settings.Default.PluginFolder;
			this.AggregateCatalog.Catalogs.Add(new DirectoryCatalog(path));
		}

		protected override CompositionContainer CreateContainer()
		{
			MEFedMVVMExportProvider localProvider = new MEFedMVVMExportProvider(MEFedMVVMCatalog.CreateCatalog(this.AggregateCatalog));
			sl = new CompositionContainer(localProvider);
			// The provider and container depend on each other, so the provider's source is set
			// only after the container that wraps it exists.
			localProvider.SourceProvider = sl;
			return sl;
		}

		#region IContainerProvider Members

		/// <summary>
		/// This hands back the container already built and stored in sl rather than creating a new
		/// one; it is null if called before the bootstrapper's CreateContainer has run.
		/// </summary>
		CompositionContainer IContainerProvider.CreateContainer()
		{
			return sl;
		}

		#endregion

		protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
		{
			RegionAdapterMappings returnValue = base.ConfigureRegionAdapterMappings();
			// The DockSite adapter is resolved from the container, so the container must already
			// be populated when region mappings are configured.
			returnValue.RegisterMapping(typeof(ActiproSoftware.Windows.Controls.Docking.DockSite), Container.GetExportedValue<MefDockSiteRegionAdapter>());
			return returnValue;
		}

		protected override void ConfigureContainer()
		{
			base.ConfigureContainer();

			AttributedModelServices.ComposeExportedValue<IDispatcherFacade>(this.Container, new DefaultDispatcher());
			// Objects passed to this PartComposer are composed against this bootstrapper's
			// container through ComposeParts below.
			AttributedModelServices.ComposeExportedValue<IPartComposer>(this.Container, new PartComposer(this.ComposeParts));
		}

		private void ComposeParts(object obj)
		{
			AttributedModelServices.ComposeParts(this.Container, obj);
		}

		protected override ILoggerFacade CreateLogger()
		{
			return new Log4NetLoggerFacadeAdapter();
        }

		#region IDisposable Support
		protected virtual void Dispose(bool disposing)
		{
			// Only the container held in sl is released, and only on explicit disposal.
			if (disposing)
			{
                if (sl != null)
                    sl.Dispose();
            }
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
