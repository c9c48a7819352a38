/*
 * Base class for observable models that keeps property values in a per-instance PropertyCache
 * keyed by property name. Getters and setters name their property either through CallerMemberName
 * or through a lambda such as () => Id, which GetName reduces to the member name. SetValue stores
 * a value only when it differs, then raises PropertyChanged, and returns whether it changed so
 * that derived setters can announce dependent properties.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace TelriRa.AutomationPortal.Api.ComponentModel
{
    [System.Serializable]
    [XmlRoot(Namespace = "http://www.telrira.com/automationportal/api")]
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        private readonly PropertyCache m_PropertyCache;
        private PropertyChangedEventHandler m_PropertyChanged;

        protected NotifyPropertyChanged()
        {
            m_PropertyCache = new PropertyCache();
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add => m_PropertyChanged += value;
            remove => m_PropertyChanged -= value;
        }

        protected T GetValue<T>([CallerMemberName] string propertyName = "")
        {
            return m_PropertyCache.GetValue<T>(propertyName);
        }

        /// <summary>
        /// Setting a property that was never stored to its default, such as 0 for an int, compares
        /// equal to the default the cache returns, so nothing is stored, no event fires and false
        /// is returned.
        /// </summary>
        protected bool SetValue<T>(T value, [CallerMemberName] string propertyName = "")
        {
            var valueHasChanged = m_PropertyCache.SetValue(propertyName, value);
            if (valueHasChanged)
            {
                FirePropertyChanged(propertyName);
            }

            return valueHasChanged;
        }

        protected T GetValue<T>(Expression<Func<T>> property)
        {
            return GetValue<T>(GetName(property));
        }

        protected bool SetValue<T>(T value, Expression<Func<T>> property)
        {
            return SetValue(value, GetName(property));
        }

        protected bool SetValue<T>(Expression<Func<T>> property, T value)
        {
            return SetValue(value, GetName(property));
        }

        protected void FirePropertyChanged([CallerMemberName] string propertyName = "")
        {
            m_PropertyChanged.Fire(this, propertyName);
        }

        protected void FirePropertyChanged<T>(Expression<Func<T>> property)
        {
            FirePropertyChanged(GetName(property));
        }

        /// <summary>
        /// Compiled only in DEBUG builds; it throws when TypeDescriptor finds no property of that
        /// name on this instance.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private void VerifyPropertyName(string propertyName)
        {
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                throw new InvalidOperationException("Invalid property name: " + propertyName);
            }
        }

        private static string GetName<T>(Expression<T> nameExpression)
        {
            // When the lambda body is a conversion, its operand is unwrapped first; any body that
            // is not a member access then fails the cast with InvalidCastException.
            var unaryExpr = nameExpression.Body as UnaryExpression;
            return (unaryExpr != null ? (MemberExpression)unaryExpr.Operand : (MemberExpression)nameExpression.Body).Member.Name;
        }
    }
}
