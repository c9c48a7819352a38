// Stand-in for Actipro's Prism region adapter (ActiproSoftware.Windows.Prism.Regions.DockSiteRegionAdapter): the views of a region become windows of a DockSite.
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Windows.Controls.Docking;
using Microsoft.Practices.Prism.Regions;

namespace ActiproSoftware.Windows.Prism.Regions
{
    /// <summary>
    /// A view that is a <see cref="DockingWindow"/> is added as is; another view is wrapped in a <see cref="ToolWindow"/>
    /// in the region named by the DockSite's RegionManager.RegionName, and in a <see cref="DocumentWindow"/> in any other
    /// region adapted onto the same DockSite. Removed views are closed; activated views are activated; the view of the
    /// window that the user selects is activated and the view of the one left is deactivated. As one tab is selected at a time,
    /// a region holds one active view: activating a view deactivates the others before its window is selected.
    /// </summary>
    public class DockSiteRegionAdapter : RegionAdapterBase<DockSite>
    {
        public DockSiteRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, DockSite regionTarget)
        {
            bool documents = region.Name != RegionManager.GetRegionName(regionTarget);
            var windows = new Dictionary<object, DockingWindow>();

            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                {
                    foreach (object view in e.OldItems)
                    {
                        if (windows.TryGetValue(view, out DockingWindow window))
                        {
                            windows.Remove(view);
                            regionTarget.Remove(window);
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (object view in e.NewItems)
                    {
                        DockingWindow window = view as DockingWindow;
                        if (window == null)
                        {
                            window = documents ? new DocumentWindow() : (DockingWindow)new ToolWindow();
                            window.Content = view;
                        }

                        windows[view] = window;
                        regionTarget.Add(window);
                    }
                }
            };

            region.ActiveViews.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (object view in e.NewItems)
                    {
                        if (windows.TryGetValue(view, out DockingWindow window))
                        {
                            window.Activate();
                        }
                    }
                }
            };

            regionTarget.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource != regionTarget)
                {
                    return;
                }

                foreach (var pair in windows.Where(p => e.RemovedItems.Contains(p.Value)))
                {
                    region.Deactivate(pair.Key);
                }

                foreach (var pair in windows.Where(p => e.AddedItems.Contains(p.Value)))
                {
                    region.Activate(pair.Key);
                }
            };
        }

        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }
    }
}
