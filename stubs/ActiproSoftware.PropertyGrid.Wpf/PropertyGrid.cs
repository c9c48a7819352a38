// Stand-in for Actipro WPF PropertyGrid (ActiproSoftware.PropertyGrid.Wpf): a plain grid that shows nothing, the editor base and the data-accessor/factory bases that the code derives from.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/propgrid", "ActiproSoftware.Windows.Controls.PropertyGrid")]

namespace ActiproSoftware.Windows.Controls.PropertyGrid
{
    public class PropertyGrid : Control
    {
        public static readonly System.Windows.DependencyProperty SelectedObjectProperty =
            System.Windows.DependencyProperty.Register(nameof(SelectedObject), typeof(object), typeof(PropertyGrid));

        public static readonly System.Windows.DependencyProperty DataFactoryProperty =
            System.Windows.DependencyProperty.Register(nameof(DataFactory), typeof(object), typeof(PropertyGrid));

        public static readonly System.Windows.DependencyProperty IsReadOnlyProperty =
            System.Windows.DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(PropertyGrid));

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        public object DataFactory
        {
            get { return GetValue(DataFactoryProperty); }
            set { SetValue(DataFactoryProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Re-reads the properties of the selected object (nothing to re-read here).
        /// </summary>
        public void Refresh()
        {
        }
    }
}

namespace ActiproSoftware.Windows.Controls.PropertyGrid.Editors
{
    public class PropertyEditor
    {
        /// <summary>
        /// Gets the key of the template used to display the value of the editor.
        /// </summary>
        public virtual object ValueTemplateKey => null;
    }
}

namespace ActiproSoftware.Windows.Controls.PropertyGrid.Primitives
{
    public interface IPropertyDataAccessor
    {
        TypeConverter Converter { get; }

        string ValueAsString { get; }
    }

    /// <summary>
    /// Base of a property data accessor: the public members read the protected *Internal ones.
    /// </summary>
    public abstract class CachedPropertyDataAccessorBase : IPropertyDataAccessor
    {
        public virtual bool CanReset => false;

        public virtual object Target => null;

        public virtual TypeConverter Converter => null;

        public virtual object ValueTemplateKey => null;

        public string DisplayName => DisplayNameInternal;

        public string ValueAsString => ValueInternal?.ToString();

        protected virtual bool IsLimitedToStandardValuesInternal => false;

        protected virtual IEnumerable<string> StandardValuesAsStringsInternal => null;

        protected virtual IEnumerable StandardValuesInternal => null;

        protected virtual bool IsMergableInternal => false;

        protected virtual bool IsModifiedInternal => false;

        protected virtual bool IsReadOnlyInternal => false;

        protected virtual object ValueInternal { get; set; }

        protected virtual string ValueNameInternal => null;

        protected virtual Type ValueTypeInternal => null;

        protected virtual string DescriptionInternal => null;

        protected virtual string DisplayNameInternal => null;

        protected virtual string CategoryInternal => null;

        public virtual void Reset()
        {
        }
    }

    public class PropertyDescriptorDataAccessor : CachedPropertyDataAccessorBase
    {
        private readonly object m_Target;
        private readonly PropertyDescriptor m_PropertyDescriptor;

        public PropertyDescriptorDataAccessor(object target, PropertyDescriptor propertyDescriptor)
        {
            m_Target = target;
            m_PropertyDescriptor = propertyDescriptor;
        }

        public override object Target => m_Target;

        public override TypeConverter Converter => m_PropertyDescriptor.Converter;

        protected override object ValueInternal
        {
            get => m_PropertyDescriptor.GetValue(m_Target);
            set => m_PropertyDescriptor.SetValue(m_Target, value);
        }

        protected override string DisplayNameInternal => m_PropertyDescriptor.DisplayName;
    }

    public class CollectionPropertyDescriptorDataAccessor : PropertyDescriptorDataAccessor
    {
        public CollectionPropertyDescriptorDataAccessor(object target, PropertyDescriptor propertyDescriptor)
            : base(target, propertyDescriptor)
        {
        }
    }

    public class DataFactoryOptions
    {
    }

    public abstract class DataFactory
    {
    }

    /// <summary>
    /// Factory of the grid's property data accessors; the plain grid never asks it, and it finds no properties itself.
    /// </summary>
    public class TypeReflectionFactory : DataFactory
    {
        protected virtual IList<IPropertyDataAccessor> GetProperties(object value, DataFactoryOptions options)
        {
            // A new empty list comes back on every call, so an override that builds on the base
            // result has only what it adds itself; Actipro's TypeReflectionFactory returns
            // accessors for the reflected properties of the value.
            return new List<IPropertyDataAccessor>();
        }

        protected virtual IPropertyDataAccessor CreatePropertyDataAccessor(IPropertyDataAccessor parent, object value, PropertyDescriptor propertyDescriptor)
        {
            return new PropertyDescriptorDataAccessor(value, propertyDescriptor);
        }

        protected virtual IPropertyDataAccessor CreateCollectionPropertyDataAccessor(IPropertyDataAccessor parent, object value, PropertyDescriptor propertyDescriptor)
        {
            return new CollectionPropertyDescriptorDataAccessor(value, propertyDescriptor);
        }
    }
}
