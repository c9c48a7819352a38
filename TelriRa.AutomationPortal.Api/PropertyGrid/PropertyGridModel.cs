using System;
using System.Collections.Generic;
using System.ComponentModel;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.PropertyGrid
{
    /// <summary>
    /// Base of the property-grid models: wraps a portal object of type <typeparamref name="T"/> and
    /// passes the portal object's own <see cref="Property"/> list through to the property grid.
    /// </summary>
    public abstract class PropertyGridModel<T> : IPropertyGridModel, IPropertyOwner
        where T : class, IPortalObject
    {
        public event EventHandler<EventArgs> RefreshNeeded;

        [Browsable(false)]
        public T Model { get; private set; }

        [Browsable(false)]
        public virtual List<Property> Properties => (Model as IPropertyOwner)?.Properties ?? new List<Property>();

        public virtual void SetModel(IPortalObject portalObject)
        {
            // Throws InvalidCastException when the object is not a T. Null passes and clears the
            // model.
            Model = (T)portalObject;
        }

        public Type GetSupportedType()
        {
            return typeof(T);
        }

        public virtual void PropertyValueChanged(Property property)
        {
            (Model as IPropertyOwner)?.PropertyValueChanged(property);
        }

        public string GetPropertyValueOrDefault(string propertyName, string defaultValue)
        {
            // Returns defaultValue when the model is not an IPropertyOwner, including when no
            // model is set.
            return Model is IPropertyOwner owner ? owner.GetPropertyValueOrDefault(propertyName, defaultValue) : defaultValue;
        }

        protected void RaiseRefreshNeeded()
        {
            RefreshNeeded?.Invoke(this, EventArgs.Empty);
        }
    }
}
