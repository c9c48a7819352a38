// Stand-in for MEFedMVVM (MEFedMVVM.WPF), namespace MEFedMVVM.ViewModelLocator: view models exported by name,
// the XAML attached property that makes them an element's DataContext, and the composer hooks of the bootstrapper.
namespace MEFedMVVM.ViewModelLocator
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;
    using System.Linq;
    using System.Windows;
    using MEFedMVVM.Common;

    /// <summary>Exports a view model to MEF under a name that <see cref="ViewModelLocator"/> looks up.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ExportViewModelAttribute : ExportAttribute
    {
        public ExportViewModelAttribute(string vmContractName)
            : base(vmContractName, typeof(object))
        {
        }
    }

    /// <summary>Supplies the catalog (and extra export providers) from which view models are composed.</summary>
    public interface IComposer
    {
        ComposablePartCatalog InitializeContainer();

        IEnumerable<ExportProvider> GetCustomExportProviders();
    }

    /// <summary>A composer that owns its container: view models are taken from it.</summary>
    public interface IContainerProvider
    {
        CompositionContainer CreateContainer();
    }

    public static class LocatorBootstrapper
    {
        private static IComposer composer;
        private static CompositionContainer container;

        public static void ApplyComposer(IComposer value)
        {
            composer = value;
            container = null;
        }

        internal static CompositionContainer Container
        {
            get
            {
                if (container == null)
                {
                    if (composer == null)
                    {
                        throw new InvalidOperationException("LocatorBootstrapper.ApplyComposer has not been called.");
                    }

                    container = composer is IContainerProvider provider
                        ? provider.CreateContainer()
                        : new CompositionContainer(composer.InitializeContainer(), (composer.GetCustomExportProviders() ?? Enumerable.Empty<ExportProvider>()).ToArray());
                }

                return container;
            }
        }
    }

    /// <summary>Gives every export of its catalog, imports resolved through <see cref="CatalogExportProvider.SourceProvider"/>.</summary>
    public class MEFedMVVMExportProvider : CatalogExportProvider
    {
        public MEFedMVVMExportProvider(ComposablePartCatalog catalog)
            : base(catalog)
        {
        }
    }

    public static class MEFedMVVMCatalog
    {
        /// <summary>The catalog the <see cref="MEFedMVVMExportProvider"/> serves: every part of the given catalog.</summary>
        public static ComposablePartCatalog CreateCatalog(ComposablePartCatalog inputCatalog)
        {
            return inputCatalog;
        }
    }

    /// <summary>XAML: <c>ViewModelLocator.ViewModel="Name"</c> sets the element's DataContext to the view model exported as "Name".</summary>
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.RegisterAttached("ViewModel", typeof(string), typeof(ViewModelLocator), new PropertyMetadata(null, OnViewModelChanged));

        public static string GetViewModel(DependencyObject element)
        {
            return (string)element.GetValue(ViewModelProperty);
        }

        public static void SetViewModel(DependencyObject element, string value)
        {
            element.SetValue(ViewModelProperty, value);
        }

        private static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (Designer.IsInDesignMode || !(d is FrameworkElement element) || string.IsNullOrEmpty((string)e.NewValue))
            {
                return;
            }

            element.DataContext = LocatorBootstrapper.Container.GetExportedValue<object>((string)e.NewValue);
        }
    }
}
