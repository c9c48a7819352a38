// Stand-in for Prism 4 MEF extensions (Microsoft.Practices.Prism.MefExtensions): the MEF bootstrapper that starts the portal.
using System;
using System.Collections;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.MefExtensions
{
    /// <summary>
    /// Builds the MEF container, exports Prism's services into it, sets the <see cref="ServiceLocator"/>,
    /// configures regions, creates the shell and initializes the modules.
    /// </summary>
    public abstract class MefBootstrapper
    {
        protected ILoggerFacade Logger { get; private set; }

        protected AggregateCatalog AggregateCatalog { get; private set; }

        protected CompositionContainer Container { get; private set; }

        protected DependencyObject Shell { get; private set; }

        /// <summary>
        /// Runs one fixed sequence with no module catalog step. Prism's bootstrapper also offers
        /// Run(bool) to skip the default configuration, which this stub lacks.
        /// </summary>
        public void Run()
        {
            Logger = CreateLogger();
            if (Logger == null)
            {
                throw new InvalidOperationException("CreateLogger returned no logger.");
            }

            Logger.Log("Logger was created successfully.", Category.Debug, Priority.Low);
            AggregateCatalog = new AggregateCatalog();
            ConfigureAggregateCatalog();
            Container = CreateContainer();
            if (Container == null)
            {
                throw new InvalidOperationException("CreateContainer returned no container.");
            }

            Logger.Log("Configuring the MEF container.", Category.Debug, Priority.Low);
            ConfigureContainer();
            ConfigureRegionAdapterMappings();
            ConfigureDefaultRegionBehaviors();
            Logger.Log("Creating the shell.", Category.Debug, Priority.Low);
            Shell = CreateShell();
            if (Shell != null)
            {
                RegionManager.SetRegionManager(Shell, Container.GetExportedValue<IRegionManager>());
                RegionManager.UpdateRegions();
                InitializeShell();
            }

            InitializeModules();
            Logger.Log("Bootstrapper sequence completed.", Category.Debug, Priority.Low);
        }

        /// <summary>
        /// Abstract here, whereas Prism's CreateLogger is virtual and gives a default text logger.
        /// </summary>
        protected abstract ILoggerFacade CreateLogger();

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        protected virtual void ConfigureAggregateCatalog()
        {
        }

        protected virtual CompositionContainer CreateContainer()
        {
            return new CompositionContainer(AggregateCatalog);
        }

        /// <summary>
        /// Exports the logger and, unless the catalog already exports them, a region manager, an event aggregator, a region behaviour factory,
        /// the region adapter mappings and a service locator over the container; then points <see cref="ServiceLocator"/> at that locator.
        /// </summary>
        protected virtual void ConfigureContainer()
        {
            AttributedModelServices.ComposeExportedValue(Container, Logger);
            ExportIfMissing<IRegionManager>(() => new RegionManager());
            ExportIfMissing<IEventAggregator>(() => new EventAggregator());
            ExportIfMissing<IRegionBehaviorFactory>(() => new RegionBehaviorFactory());
            ExportIfMissing(() => new RegionAdapterMappings());
            ExportIfMissing<IServiceLocator>(() => new MefServiceLocatorAdapter(Container));
            IServiceLocator locator = Container.GetExportedValue<IServiceLocator>();
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        /// <summary>
        /// Maps only ContentControl and ItemsControl. Prism also maps Selector to its own adapter,
        /// so here a Selector falls back to the ItemsControl adapter through the base-type lookup
        /// in GetMapping.
        /// </summary>
        protected virtual RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            RegionAdapterMappings mappings = Container.GetExportedValue<RegionAdapterMappings>();
            IRegionBehaviorFactory behaviorFactory = Container.GetExportedValue<IRegionBehaviorFactory>();
            mappings.RegisterMapping(typeof(ContentControl), new ContentControlRegionAdapter(behaviorFactory));
            mappings.RegisterMapping(typeof(ItemsControl), new ItemsControlRegionAdapter(behaviorFactory));
            return mappings;
        }

        /// <summary>
        /// Adds the default behaviour: a view (or its DataContext) that is <see cref="IActiveAware"/> is told when it becomes active or inactive in its region.
        /// </summary>
        protected virtual void ConfigureDefaultRegionBehaviors()
        {
            // Adds only the active-aware behaviour. Prism registers several default region
            // behaviours here, such as auto-population from its view registry, which this stub
            // does inside RegionManager instead.
            if (Container.GetExportedValue<IRegionBehaviorFactory>() is RegionBehaviorFactory factory)
            {
                factory.AddBehavior((region, target) => region.ActiveViews.CollectionChanged += (s, e) =>
                {
                    SetActive(e.OldItems, false);
                    SetActive(e.NewItems, true);
                });
            }
        }

        /// <summary>
        /// Creates every exported <see cref="IModule"/> through the container and initializes it.
        /// </summary>
        protected virtual void InitializeModules()
        {
            // Creates and initializes modules in export order, with no module catalog, dependency
            // ordering or IModuleManager, unlike Prism, which runs the module manager here.
            foreach (IModule module in Container.GetExportedValues<IModule>())
            {
                Logger.Log("Initializing module " + module.GetType().FullName + ".", Category.Debug, Priority.Low);
                module.Initialize();
            }
        }

        private void ExportIfMissing<T>(Func<T> create)
        {
            if (!Container.GetExports<T>().Any())
            {
                AttributedModelServices.ComposeExportedValue(Container, create());
            }
        }

        private static void SetActive(IList views, bool isActive)
        {
            foreach (object view in views ?? new object[0])
            {
                if (view is IActiveAware activeView)
                {
                    activeView.IsActive = isActive;
                }

                if (view is FrameworkElement element && element.DataContext is IActiveAware activeDataContext)
                {
                    activeDataContext.IsActive = isActive;
                }
            }
        }

        /// <summary>
        /// Resolves a single export of the requested type from the container.
        /// </summary>
        private sealed class MefServiceLocatorAdapter : IServiceLocator
        {
            private readonly CompositionContainer container;

            public MefServiceLocatorAdapter(CompositionContainer container)
            {
                this.container = container;
            }

            public object GetInstance(Type serviceType)
            {
                var exports = container.GetExports(serviceType, null, null).ToList();
                if (exports.Count != 1)
                {
                    // Prism's adapter, through ServiceLocatorImplBase, reports a failed lookup as
                    // ActivationException. Here it is InvalidOperationException, and more than one
                    // export throws as well.
                    throw new InvalidOperationException(exports.Count + " exports of " + serviceType.FullName + " were found; one was expected.");
                }

                return exports[0].Value;
            }

            public TService GetInstance<TService>()
            {
                return (TService)GetInstance(typeof(TService));
            }
        }
    }
}
