/*
 * Base for catalog tree nodes, holding a required name and a selection flag kept in the view
 * model's value store, plus a name filter that subclasses may override.
 */
using System;
using System.Collections.Generic;
using TelriRa.Common.Mvvm;
using TelriRa.Rosetta.Repository;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.AutomationPortal.ProductCatalog.Private.ViewModels
{
    internal abstract class ProductCatalogItemViewModel : ViewModelBase
    {
        private readonly string _name;

        protected ProductCatalogItemViewModel(string name)
        {
            Assert.IsNotNullOrEmpty(name, ELRepository.GetString(14007));
            _name = name;
        }

        public virtual string Name
        {
            get { return _name; }
        }

        public virtual bool IsSelected
        {
            get { return GetValue<bool>(ELRepository.GetString(14018)); }
            set { SetValue(value, ELRepository.GetString(14077)); }
        }

        public virtual bool IsMatch(string filter, List<string> regions)
        {
            // A null or empty filter matches every item. Otherwise the match is a case-insensitive
            // substring search under the current culture, so "pump" matches "Water Pump". The
            // regions list is not read here.
            if (string.IsNullOrEmpty(filter))
            {
                return true;
            }

            return Name.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
