#region Using Directives

using System.Windows;

#endregion

namespace TelriRa.AutomationPortal.Workspace.Private.Converters
{
    /// <summary>
    /// Converts booleans to <see cref="Visibility"/>.
    /// </summary>
    /// <seealso cref="BooleanConverter{T}" />
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    internal sealed class BooleanToVisibilityConverter : BooleanConverter<Visibility>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanToVisibilityConverter" /> class.
        /// </summary>
        public BooleanToVisibilityConverter()
            : base(Visibility.Visible, Visibility.Collapsed)
        {
        }

        #endregion
    }
}
