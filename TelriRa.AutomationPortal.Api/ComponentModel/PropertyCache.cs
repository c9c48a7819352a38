/*
 * The name-to-value store behind NotifyPropertyChanged; it returns default(T) for names never
 * written and reports whether a write changed anything.
 */
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.ComponentModel
{
    [System.Serializable]
    public class PropertyCache
    {
        private readonly Dictionary<string, object> m_Properties;

        public PropertyCache()
        {
            m_Properties = new Dictionary<string, object>();
        }

        public T GetValue<T>(string propertyName)
        {
            // The stored object is cast to T, so reading a name with a type other than the one it
            // was written with throws InvalidCastException.
            return m_Properties.TryGetValue(propertyName, out var property) ? (T)property : default;
        }

        public bool SetValue<T>(string propertyName, T value)
        {
            var currentValue = GetValue<T>(propertyName);

            if (EqualityComparer<T>.Default.Equals(currentValue, value))
            {
                return false;
            }

            m_Properties[propertyName] = value;
            return true;
        }
    }
}
