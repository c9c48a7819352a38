// Stand-in for Prism 4 (Microsoft.Practices.Prism.Regions): region adapters, their mappings, and the region behaviour factory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Attaches the configured behaviours to each region that an adapter creates.
    /// </summary>
    public interface IRegionBehaviorFactory
    {
        void AttachBehaviors(IRegion region, object regionTarget);
    }

    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly List<Action<IRegion, object>> behaviors = new List<Action<IRegion, object>>();

        public void AddBehavior(Action<IRegion, object> behavior)
        {
            behaviors.Add(behavior);
        }

        public void AttachBehaviors(IRegion region, object regionTarget)
        {
            foreach (Action<IRegion, object> behavior in behaviors)
            {
                behavior(region, regionTarget);
            }
        }
    }

    /// <summary>
    /// Creates a region for a control and keeps the control in step with the region's views.
    /// </summary>
    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            RegionBehaviorFactory = regionBehaviorFactory;
        }

        public IRegionBehaviorFactory RegionBehaviorFactory { get; }

        public IRegion Initialize(object regionTarget, string regionName)
        {
            T target = regionTarget as T;
            if (target == null)
            {
                throw new InvalidOperationException("The region target must be a " + typeof(T).Name + ".");
            }

            IRegion region = CreateRegion();
            region.Name = regionName;
            Adapt(region, target);
            RegionBehaviorFactory?.AttachBehaviors(region, target);
            return region;
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    /// <summary>
    /// Maps control types to their adapters; a type without a mapping uses its nearest mapped base type.
    /// </summary>
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            mappings[controlType] = adapter;
        }

        public IRegionAdapter GetMapping(Type controlType)
        {
            for (Type type = controlType; type != null; type = type.BaseType)
            {
                if (mappings.TryGetValue(type, out IRegionAdapter adapter))
                {
                    return adapter;
                }
            }

            throw new KeyNotFoundException("No region adapter is registered for " + controlType.FullName + ".");
        }
    }

    /// <summary>
    /// A ContentControl shows the region's active view; the first view added is activated when none is active.
    /// </summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            region.ActiveViews.CollectionChanged += (s, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
            region.Views.CollectionChanged += (s, e) =>
            {
                if (!region.ActiveViews.Any() && region.Views.Any())
                {
                    region.Activate(region.Views.First());
                }
            };
        }

        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }
    }

    /// <summary>
    /// An ItemsControl shows all views of the region.
    /// </summary>
    public class ItemsControlRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        public ItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            regionTarget.ItemsSource = region.Views;
        }

        protected override IRegion CreateRegion()
        {
            return new Region();
        }
    }
}
