// Stand-in for MEFedMVVM (MEFedMVVM.WPF), namespace MEFedMVVM.Common: design-mode check and the OnChanged(...).Do(...) property-change helper.
namespace MEFedMVVM.Common
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;

    public static class Designer
    {
        /// <summary>True when the code runs inside a XAML designer.</summary>
        public static bool IsInDesignMode =>
            (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(System.Windows.DependencyObject)).DefaultValue;
    }

    public static class PropertyChangedExtensions
    {
        /// <summary>Starts <c>source.OnChanged(x =&gt; x.Property).Do(action)</c>; the source must implement <see cref="INotifyPropertyChanged"/>.</summary>
        public static PropertyChangedAction<T> OnChanged<T, TProperty>(this T source, Expression<Func<T, TProperty>> property)
        {
            Expression body = property.Body;
            while (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            return new PropertyChangedAction<T>(source, ((MemberExpression)body).Member.Name);
        }
    }

    public sealed class PropertyChangedAction<T>
    {
        private readonly T source;
        private readonly string propertyName;

        internal PropertyChangedAction(T source, string propertyName)
        {
            this.source = source;
            this.propertyName = propertyName;
        }

        /// <summary>Calls <paramref name="action"/> with the source each time the property changes.</summary>
        public void Do(Action<T> action)
        {
            ((INotifyPropertyChanged)this.source).PropertyChanged += (sender, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == this.propertyName)
                {
                    action(this.source);
                }
            };
        }
    }
}
