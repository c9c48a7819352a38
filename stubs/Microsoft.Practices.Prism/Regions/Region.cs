// Stand-in for Prism 4 (Microsoft.Practices.Prism.Regions): a region holds views and tracks which of them are active.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// A read-only, observable list of views.
    /// </summary>
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    public interface IRegion
    {
        string Name { get; set; }

        IRegionManager RegionManager { get; set; }

        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        void Add(object view);

        void Remove(object view);

        void Activate(object view);

        void Deactivate(object view);
    }

    internal sealed class ViewsCollection : ObservableCollection<object>, IViewsCollection
    {
    }

    /// <summary>
    /// A region in which any number of views can be active.
    /// </summary>
    public class Region : IRegion
    {
        private readonly ViewsCollection views = new ViewsCollection();
        private readonly ViewsCollection activeViews = new ViewsCollection();
        private string name;

        public string Name
        {
            get { return name; }
            // Setting the name raises no change notification in this stub, unlike Prism's Region,
            // which raises PropertyChanged for Name.
            set
            {
                if (name != null && name != value)
                {
                    throw new InvalidOperationException("The region name cannot be changed once set.");
                }

                name = value;
            }
        }

        public IRegionManager RegionManager { get; set; }

        public IViewsCollection Views
        {
            get { return views; }
        }

        public IViewsCollection ActiveViews
        {
            get { return activeViews; }
        }

        public void Add(object view)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            if (views.Contains(view))
            {
                throw new InvalidOperationException("The view is already in region '" + Name + "'.");
            }

            views.Add(view);
        }

        public void Remove(object view)
        {
            if (!views.Contains(view))
            {
                throw new ArgumentException("The view is not in region '" + Name + "'.", nameof(view));
            }

            activeViews.Remove(view);
            views.Remove(view);
        }

        public virtual void Activate(object view)
        {
            if (!views.Contains(view))
            {
                throw new ArgumentException("The view is not in region '" + Name + "'.", nameof(view));
            }

            if (!activeViews.Contains(view))
            {
                activeViews.Add(view);
            }
        }

        /// <summary>
        /// A view that is not in the region is silently ignored in this stub, unlike Prism's
        /// Region, which throws ArgumentException for it.
        /// </summary>
        public void Deactivate(object view)
        {
            activeViews.Remove(view);
        }
    }

    /// <summary>
    /// A region in which at most one view is active; activating a view deactivates the others.
    /// </summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            foreach (object other in ActiveViews.Where(v => v != view).ToList())
            {
                Deactivate(other);
            }

            base.Activate(view);
        }
    }
}
