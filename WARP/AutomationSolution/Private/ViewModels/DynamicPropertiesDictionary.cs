/*
 * View model that exposes a string-keyed dictionary through an indexer, so bindings can read and
 * write values by name and are told to refresh on each write.
 */
using System;
using System.Collections.Generic;
using TelriRa.Common.Mvvm;

namespace TelriRa.AutomationPortal.AutomationSolution.Private.ViewModels
{
    public class DynamicPropertiesDictionary : ViewModelBase
    {
        private Dictionary<string, object> _dynamicProperties;

        #region CTOR

        public DynamicPropertiesDictionary()
        {
            this.m_DynamicProperties = new Dictionary<string, object>();
        }

        #endregion

        #region PROPERTIES

        public Dictionary<string, object> m_DynamicProperties
        {
            get { return _dynamicProperties; }
            private set { _dynamicProperties = value; }
        }

        public object this[string key]
        {
            get { return GetProperty(key); }

            set { SetProperty(key, value); }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// A missing key gives String.Empty rather than null, so an unset name reads as empty text;
        /// a null name throws from the dictionary lookup.
        /// </summary>
        protected virtual object GetProperty(string name)
        {
            if (m_DynamicProperties.TryGetValue(name, out object value))
            {
                return value;
            }

            return String.Empty;
        }

        protected virtual void SetProperty(string name, object value)
        {
            m_DynamicProperties[name] = value;
            // Adds a new key or overwrites an existing one. "Item[]" is the name WPF uses for an
            // indexer, so every binding on the indexer re-reads its value, not only the one for
            // this key.
            FirePropertyChanged("Item[]");
        }

        #endregion
    }
}
