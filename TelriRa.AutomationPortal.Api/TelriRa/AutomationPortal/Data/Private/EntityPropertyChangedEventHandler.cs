using System;
using System.ComponentModel;

namespace TelriRa.AutomationPortal.Data.Private
{
    /// <summary>
    ///     Class holding event arguments for the PropertyChanged event in
    ///     entities that inherit from <see cref="INotifyPropertyChanged" />.
    /// </summary>
    /// <remarks>
    ///     The class is intended to be used by implementers of a property editor (views) that
    ///     need to react or update UI or to inform a ViewModel of a change to a entity property (model).
    /// </remarks>
    public sealed class EntityPropertyChangedEventHandler<T> : EventArgs
    {
        /// <summary>
        ///     The entity changed.
        /// </summary>
        public T Entity { get; set; }

        /// <summary>
        ///     The <see cref="PropertyChangedEventArgs" />.
        /// </summary>
        public PropertyChangedEventArgs PropertyChangedEventArgs { get; set; }
    }
}
