using System.ComponentModel.Composition;
using System.Windows;
using Microsoft.Practices.Prism.Regions;

namespace ActiproSoftware.Windows.Prism.Regions
{
    /// <summary>
    /// The MEF-compatible adapter which enables the <see cref="T:ActiproSoftware.Windows.Controls.Docking.DockSite"/> to bind to Prism regions.
    /// </summary>
    [Export]
    public class MefDockSiteRegionAdapter : DockSiteRegionAdapter
    {
        /// <summary>
        /// MEF calls this constructor and supplies the region behavior factory; without the
        /// attribute, MEF needs a parameterless constructor.
        /// </summary>
        [ImportingConstructor]
        public MefDockSiteRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }
    }
}
