using System.Linq;
using TelriRa.AutomationPortal.ProductCatalog.Private;
using Xunit;

namespace Warp.Tests
{
    /// <summary>The catalogue's saved region filter (the tree's view models need WPF commands, which Mono lacks).</summary>
    public class ProductCatalogTests
    {
        [Fact]
        public void ASavedRegionFilterIsReadBackAsSaved()
        {
            // string.Join writes each filter through ToString. FromString must read that text
            // back, and it must not contain "|".
            var saved = string.Join("|", new RegionFilter { Region = "EU", Enabled = true }, new RegionFilter { Region = "US", Enabled = false });

            var read = saved.Split('|').Select(RegionFilter.FromString).ToList();

            Assert.Equal(new[] { ("EU", true), ("US", false) }, read.Select(r => (r.Region, r.Enabled)));
        }
    }
}
