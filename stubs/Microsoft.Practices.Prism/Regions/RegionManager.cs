// Stand-in for Prism 4 (Microsoft.Practices.Prism.Regions): the region manager, its RegionName / RegionManager attached properties and the view registry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionCollection : IEnumerable<IRegion>
    {
        /// <summary>Gets the region with that name; throws <see cref="KeyNotFoundException"/> when there is none.</summary>
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool ContainsRegionWithName(string regionName);
    }

    /// <summary>
    /// Prism's IRegionManager also has CreateRegionManager for scoped region managers, which this
    /// stub omits.
    /// </summary>
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        /// <summary>Adds a view to the named region.</summary>
        IRegionManager AddToRegion(string regionName, object view);

        /// <summary>Registers a view type for the named region: an instance, got through the <see cref="ServiceLocator"/>, is added now if the region exists, else when it appears.</summary>
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    public class RegionManager : IRegionManager
    {
        /// <summary>Declares a region on a control (XAML: RegionManager.RegionName="..."); the control's adapter creates it once a region manager is found up the tree.</summary>
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null));

        private static readonly List<DependencyObject> pendingTargets = new List<DependencyObject>();

        private readonly Dictionary<string, List<Type>> registeredViews = new Dictionary<string, List<Type>>();

        public RegionManager()
        {
            Regions = new RegionCollection(this);
        }

        public IRegionCollection Regions { get; }

        public static string GetRegionName(DependencyObject element)
        {
            return (string)element.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject element, string value)
        {
            element.SetValue(RegionNameProperty, value);
        }

        public static IRegionManager GetRegionManager(DependencyObject element)
        {
            return (IRegionManager)element.GetValue(RegionManagerProperty);
        }

        public static void SetRegionManager(DependencyObject element, IRegionManager value)
        {
            element.SetValue(RegionManagerProperty, value);
        }

        /// <summary>Creates the declared regions whose region manager can now be found.</summary>
        public static void UpdateRegions()
        {
            foreach (DependencyObject target in pendingTargets.ToList())
            {
                TryCreateRegion(target);
            }
        }

        public IRegionManager AddToRegion(string regionName, object view)
        {
            Regions[regionName].Add(view);
            return this;
        }

        /// <summary>
        /// An instance method here. In Prism it is an extension that records the type in a shared
        /// view registry service, so a region of that name under any region manager is filled. This
        /// stub keeps the types per manager instance and fills only this manager's regions.
        /// </summary>
        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (!registeredViews.TryGetValue(regionName, out List<Type> types))
            {
                types = new List<Type>();
                registeredViews.Add(regionName, types);
            }

            types.Add(viewType);
            if (Regions.ContainsRegionWithName(regionName))
            {
                Regions[regionName].Add(ServiceLocator.Current.GetInstance(viewType));
            }

            return this;
        }

        private void PopulateRegion(IRegion region)
        {
            if (registeredViews.TryGetValue(region.Name, out List<Type> types))
            {
                foreach (Type viewType in types.ToList())
                {
                    region.Add(ServiceLocator.Current.GetInstance(viewType));
                }
            }
        }

        private static void OnRegionNameChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(target) || e.NewValue == null || pendingTargets.Contains(target))
            {
                return;
            }

            pendingTargets.Add(target);
            if (!TryCreateRegion(target) && target is FrameworkElement element)
            {
                element.Loaded += OnTargetLoaded;
            }
        }

        private static void OnTargetLoaded(object sender, RoutedEventArgs e)
        {
            ((FrameworkElement)sender).Loaded -= OnTargetLoaded;
            if (pendingTargets.Contains((DependencyObject)sender))
            {
                TryCreateRegion((DependencyObject)sender);
            }
        }

        private static bool TryCreateRegion(DependencyObject target)
        {
            IRegionManager manager = null;
            for (DependencyObject d = target; d != null && manager == null; d = GetParent(d))
            {
                manager = GetRegionManager(d);
            }

            if (manager == null || ServiceLocator.Current == null)
            {
                return false;
            }

            pendingTargets.Remove(target);
            IRegionAdapter adapter = ServiceLocator.Current.GetInstance<RegionAdapterMappings>().GetMapping(target.GetType());
            manager.Regions.Add(adapter.Initialize(target, GetRegionName(target)));
            return true;
        }

        private static DependencyObject GetParent(DependencyObject d)
        {
            DependencyObject parent = LogicalTreeHelper.GetParent(d);
            if (parent == null && (d is Visual || d is Visual3D))
            {
                parent = VisualTreeHelper.GetParent(d);
            }

            return parent;
        }

        private sealed class RegionCollection : IRegionCollection
        {
            private readonly RegionManager owner;
            private readonly Dictionary<string, IRegion> regions = new Dictionary<string, IRegion>();

            public RegionCollection(RegionManager owner)
            {
                this.owner = owner;
            }

            public IRegion this[string regionName]
            {
                get
                {
                    if (!regions.TryGetValue(regionName, out IRegion region))
                    {
                        throw new KeyNotFoundException("The region manager does not contain the region '" + regionName + "'.");
                    }

                    return region;
                }
            }

            public void Add(IRegion region)
            {
                if (regions.ContainsKey(region.Name))
                {
                    throw new ArgumentException("A region named '" + region.Name + "' is already registered.");
                }

                regions.Add(region.Name, region);
                region.RegionManager = owner;
                owner.PopulateRegion(region);
            }

            public bool ContainsRegionWithName(string regionName)
            {
                return regions.ContainsKey(regionName);
            }

            public IEnumerator<IRegion> GetEnumerator()
            {
                return regions.Values.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
