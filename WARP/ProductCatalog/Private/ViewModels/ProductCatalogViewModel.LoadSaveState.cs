/*
 * Restores which region filters are enabled: the '|'-separated string saved in user settings is
 * parsed entry by entry, and each enabled entry switches on the matching items in RegionsFilter.
 */
using System;
using System.Linq;

namespace TelriRa.AutomationPortal.ProductCatalog.Private.ViewModels {
  partial class ProductCatalogViewModel {
    // Loads view state from user settings.
    private void LoadStateFromSettings() {
      var regionsFilterProperty = this.userSettings.GetPropertyOrDefault(RegionsFilterName, string.Empty);
      if (string.IsNullOrEmpty(regionsFilterProperty)) {
        return;
      }

      var items = regionsFilterProperty.Split(new[] { '|' });
      for (var i = 0; i < items.Length; i++) {
        var str = items[i];
        var filter = RegionFilter.FromString(str);
        // Entries only ever switch filters on, so regions absent from settings stay disabled, and
        // saved regions with no match in RegionsFilter are skipped.
        if (filter.Enabled) {
          foreach (var item in this.RegionsFilter.Where(r => r.Region == filter.Region)) {
            item.Enabled = true;
          }
        }
      }
    }
  }
}
